namespace Wyrm
{
    public class StaticTile
    {
        /// <summary>
        /// color value of the tile
        /// </summary>
        public short Hue;

        /// <summary>
        /// tileID value of the tile
        /// </summary>
        public short ID;

        /// <summary>
        /// x location within the block
        /// </summary>
        public byte X;

        /// <summary>
        /// y location within the block
        /// </summary>
        public byte Y;

        /// <summary>
        /// actual height of the tile
        /// </summary>
        public sbyte Z;


        /// <summary>
        /// Output formatting.
        /// </summary>
        /// <returns>A string of ID: xxxx   x: + x   y x    z xxx   hue: xxxx</returns>
        public override string ToString()
        {
            // For example, ID 100, X 2, Y 3, Z -5, Hue 0 gives "ID: 100   x: + 2   y 3   z -5
            // hue: 0", including the literal "+" after "x:".
            return ("ID: " + ID + "   x: + " + X + "   y " + Y + "   z " + Z + "   hue: " + Hue);
        }
    }
}
