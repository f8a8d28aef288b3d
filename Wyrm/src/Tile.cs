namespace Wyrm
{
    public class Tile
    {
        /// <summary>
        /// Height is an sbyte, so values run from -128 to 127. Values outside the 0-15 block range
        /// fit.
        /// </summary>
        private sbyte m_height;
        private ushort m_group;
        private ushort m_id;

        /// <summary>
        /// The height value of this block (in integer form)
        /// </summary>
        public sbyte Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        /// <summary>
        /// The group id associated to this block
        /// </summary>
        public ushort Group
        {
            get { return m_group; }
            set { m_group = value; }
        }

        public ushort ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        /// <summary>
        /// Creates a Tile with the given height and group
        /// </summary>
        /// <param name="group">The associated group ID</param>
        /// <param name="height">The height of the block (if we consider the block normally occupies 0-15 integer values)</param>
        public Tile(ushort group, sbyte height)
        {
            Height = height;
            Group = group;
            // Without an id, ID is set to 0xFFFF (65535), the largest ushort value.
            ID = 0xFFFF;
        }

        /// <summary>
        /// Alternate Constructor
        /// </summary>
        /// <param name="group">The group value associated with this tile</param>
        /// <param name="height">The height of the block (if we consider the block normally occupies 0-15 integer values)</param>
        public Tile(ushort group, sbyte height, ushort id)
        {
            Group = group;
            Height = height;
            ID = id;
        }

        /// <summary>
        /// Creates a Tile with default values
        /// </summary>
        public Tile()
        {
            // Group and Height keep their default of 0, while ID still becomes 0xFFFF.
            ID = 0xFFFF;
        }

	public override string ToString()
	{
	    // For example, group 2, ID 65535 and height 7 give "group: 2  ID: 65535  height: 7".
	    return ("group: " + Group + "  ID: " + ID + "  height: " + Height);
	}
    }
}
