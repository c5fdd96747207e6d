/*
 * Empty class with no members; only its type carries meaning.
 */
namespace Pridevo.HttpTransfer.Gui.Messages;

public class TransferConfigChanged
{
}
