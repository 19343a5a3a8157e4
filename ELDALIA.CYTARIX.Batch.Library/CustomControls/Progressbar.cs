/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace CustomControls
{
    public class Progressbar
    {
        public Progressbar()
        {
        }
    }
}
