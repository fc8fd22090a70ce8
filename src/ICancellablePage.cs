/*
 * Lets the main window query and cancel the page in its frame.
 */
namespace Updater
{
    public interface ICancellablePage
    {
        bool IsShowCloseBtn();

        void Cancel();
    }
}
