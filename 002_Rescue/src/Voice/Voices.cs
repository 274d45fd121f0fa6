/*
 * Names six voice entries, from menu and simulation to door, explosion, dog and ambulance.
 */
namespace Rescue.Voice
{
    enum Voices
    {
        MENU,
        SIMULATION,
        DoorOpenClose,
        EXPLOSION,
        DOG,
        AMBULANCE
    }
}
