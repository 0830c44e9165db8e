// Stand-in for the Vectrosity asset package's VectorLine (a line drawn on the screen). The scripts
// only hold one in a batch record; nothing is drawn.
namespace Vectrosity
{
    public class VectorLine
    {
    }
}
