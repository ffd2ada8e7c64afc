/*
 * Plain data object holding a name and an id.
 */
namespace CyneRel.Model
{
    public class Spam
    {
        public string Name { get; set; }
        public string Id { get; set; }
    }
}
