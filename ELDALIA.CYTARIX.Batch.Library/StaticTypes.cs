/*
 * Nests the ModalType enum, which lists five kinds of modal: Error, Info, Success, Warning and
 * Page.
 */
namespace ELDALIA.CYTARIX.Batch.Library
{
    public class StaticTypes
    {
        public enum ModalType
        {
            Error, Info, Success, Warning, Page
        }
    }
}
