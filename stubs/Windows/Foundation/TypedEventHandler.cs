// Stand-in for Windows.Foundation.TypedEventHandler of the Windows Runtime.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
