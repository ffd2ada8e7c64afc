/*
 * A LINQ to SQL context that opens the database holding Emotion rows.
 */
using System.Data.Linq;

namespace ImageDefine
{
    public class EmotionDataContext : DataContext
    {
        public Table<Emotion> Emotions;
        public EmotionDataContext(string connectionString)
            : base(connectionString)
        { }
    }
}
