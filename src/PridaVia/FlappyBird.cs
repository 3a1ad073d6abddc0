using System.Globalization;
using LitJson;

namespace PridaVia
{
    /// <summary>
    /// A tip shown while playing: it holds until the play time reaches Time seconds.
    /// </summary>
    public class FlappyBirdEntity
    {
        public int Id;
        public float Time;
        public string Chinese;
        public string English;
    }

    public class FlappyBird : DataTableBase<FlappyBirdEntity>
    {
        protected override FlappyBirdEntity ParseRow(JsonData row)
        {
            return new FlappyBirdEntity()
            {
                Id = int.Parse(row["Id"].ToString()),
                Time = float.Parse(row["Time"].ToString(), CultureInfo.InvariantCulture),
                Chinese = row["Chinese"].ToString(),
                English = row["English"].ToString()
            };
        }

        /// <summary>
        /// The tip of the first row whose time the play time has not reached, and the seconds left
        /// to it; past the last row, the last tip and 0.
        /// </summary>
        public string GetTipDesc(float playTime, out float remainTime)
        {
            FlappyBirdEntity tip = null;
            foreach (FlappyBirdEntity entity in Entities)
            {
                tip = entity;
                if (entity.Time > playTime)
                {
                    break;
                }
            }
            if (tip == null)
            {
                remainTime = 0;
                return string.Empty;
            }
            remainTime = tip.Time > playTime ? tip.Time - playTime : 0;
            return GameEntry.Localization.CurrLanguage == Language.English ? tip.English : tip.Chinese;
        }
    }
}
