/*
 * Gives CoreThread a StartThread that does nothing when the JalverixThread constructor calls it.
 */
using FendeMex.CoreProtected;

namespace FendeMex.Controllers
{
    public partial class CoreThread: JalverixThread
    {
        public override void StartThread()
        {

        }
    }
}
