/*
 * Adds no behaviour to ClientController beyond a parameterless constructor calling base.
 */
using welvalin.core;

namespace obsaren.game
{
    public class ClientControllerReplay : ClientController
    {
        public ClientControllerReplay() : base()
        {
        }
    }
}
