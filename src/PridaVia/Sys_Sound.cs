/*
 * Parses each JSON row of the sound table into an entity holding the clip name, a 3D flag and a
 * volume.
 */
using System.Globalization;
using LitJson;

namespace PridaVia
{
    public class Sys_SoundEntity
    {
        public int Id;
        /// <summary>Effect clip name</summary>
        public string Name;
        /// <summary>1: 3D sound</summary>
        public int Is3D;
        public float Volume;
    }

    public class Sys_Sound : DataTableBase<Sys_SoundEntity>
    {
        protected override Sys_SoundEntity ParseRow(JsonData row)
        {
            // Volume is parsed with the invariant culture, so "0.5" reads as a half whatever the
            // device's locale.
            return new Sys_SoundEntity()
            {
                Id = int.Parse(row["Id"].ToString()),
                Name = row["Name"].ToString(),
                Is3D = int.Parse(row["Is3D"].ToString()),
                Volume = float.Parse(row["Volume"].ToString(), CultureInfo.InvariantCulture)
            };
        }
    }
}
