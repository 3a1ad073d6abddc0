// Stand-in for the SimpleJSON parser, over System.Text.Json: a missing key reads as an empty node
// whose numbers are 0 and whose array is empty.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        protected readonly JsonElement mElement;

        internal JSONNode(JsonElement element)
        {
            mElement = element;
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return new JSONNode(doc.RootElement.Clone());
            }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                return new JSONNode(mElement.ValueKind == JsonValueKind.Object && mElement.TryGetProperty(aKey, out value) ? value : default(JsonElement));
            }
        }

        public JSONArray AsArray
        {
            // Any node converts to an array here, and one that is not an array gives Count 0,
            // whereas SimpleJSON's AsArray is null for a node that is not a JSONArray.
            get { return new JSONArray(mElement); }
        }

        /// <summary>
        /// A fraction is truncated.
        /// </summary>
        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        private double AsDouble
        {
            get
            {
                double value;
                if (mElement.ValueKind == JsonValueKind.Number)
                {
                    return mElement.GetDouble();
                }
                return mElement.ValueKind == JsonValueKind.String && double.TryParse(mElement.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element)
        {
        }

        public int Count
        {
            get { return mElement.ValueKind == JsonValueKind.Array ? mElement.GetArrayLength() : 0; }
        }

        public JSONNode this[int aIndex]
        {
            get { return new JSONNode(mElement[aIndex]); }
        }
    }
}
