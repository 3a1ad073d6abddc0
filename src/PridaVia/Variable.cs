/*
 * Stores a public Value field of type T and reports typeof(T) as Type.
 */
namespace PridaVia
{
	public class Variable<T> : VariableBase
	{
		public override System.Type Type
		{
			get
			{
				return typeof(T);
			}
		}

		public T Value;
	}
}
