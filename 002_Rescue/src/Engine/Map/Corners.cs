/*
 * Holds a fixed table of fourteen map points, all with Y = 0 so they lie on the ground plane. The
 * static constructor fills the table once, before Corners is first used.
 */
namespace Rescue.Engine.Map
{
    public static class Corners
    {
        /// <summary>
        /// Valid indices run 0 through 13; any other index throws IndexOutOfRangeException.
        /// </summary>
        public static Vector[] corners;
        static Corners()
        {
            corners = new Vector[14];
            corners[0] = new Vector(57, 0, -112);
            corners[1] = new Vector(91, 0, -84);
            corners[2] = new Vector(-46, 0, -20);
            corners[3] = new Vector(38, 0, -10);
            corners[4] = new Vector(0, 0, 108);
            corners[5] = new Vector(64, 0, 76);
            corners[6] = new Vector(169, 0, 167);
            corners[7] = new Vector(169, 0, 113);
            corners[8] = new Vector(340, 0, 104);
            corners[9] = new Vector(279, 0, 75);
            corners[10] = new Vector(382, 0, -19);
            corners[11] = new Vector(303, 0, -9);
            corners[12] = new Vector(278, 0, -119);
            corners[13] = new Vector(243, 0, -86);
        }
    }
}
