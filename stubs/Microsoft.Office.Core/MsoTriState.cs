// Stand-in for the Office core interop assembly (Microsoft.Office.Core), used where Office cannot run.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
    }
}
