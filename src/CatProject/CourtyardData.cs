/*
 * Holds a courtyard's background name as a plain public field.
 */
namespace CatProject
{
    public class CourtyardData
    {
        public string BackgroundName;
    }
}
