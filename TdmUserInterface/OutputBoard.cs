/*
 * Sink for UI output: clearing, errors, messages and numeric return codes.
 */
namespace TdmUserInterface
{
    public interface OutputBoard
    {
        void Clear();
        void AppendError(string text);
        void AppendMessage(string text);
        bool OutputReturnCode(uint retcode);
    }
}
