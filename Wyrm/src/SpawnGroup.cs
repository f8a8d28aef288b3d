namespace Wyrm
{
    /// <summary>
    /// One entry for the list of possible spawning groups for dynamic mobs.
    /// </summary>
    public class SpawnGroup
    {
        /// <summary>
        /// The properties below are write-only, so ToString is the only way these values are read
        /// back.
        /// </summary>
        private ushort m_id;
        private ushort m_color;
        private int m_xmove;
        private int m_ymove;
        private int m_zmove;

        /// <summary>
        /// The number of starting Tile entries currently used for this group.
        /// </summary>
        public ushort ID { set { m_id = value; } }

        /// <summary>
        /// The color for all entries in this group.
        /// </summary>
        public ushort Color { set { m_color = value; } }

        /// <summary>
        /// x movement of the first entry as compared to [0,0,0]
        /// </summary>
        public int XMove { set { m_xmove = value; } }
        /// <summary>
        /// y movement of the first entry as compared to [0,0,0]
        /// </summary>
        public int YMove
        {
            set { m_ymove = value; }
        }

        /// <summary>
        /// z movement of the first entry as compared to [0,0,0]
        /// </summary>
        public int ZMove
        {
            set { m_zmove = value; }
        }

        /// <summary>
        /// Creates a SpawnGroup of ID 0
        /// </summary>
        public SpawnGroup()
        {
            // A default group has every value zero, including the colour.
            m_id = 0;
            m_color = 0;
            m_xmove = 0;
            m_ymove = 0;
            m_zmove = 0;
        }

        /// <summary>
        /// Creates a SpawnGroup
        /// </summary>
        /// <param name="id">The group index, equivilent to the number of held entries</param>
        /// <param name="color">The hue color used by all the entries in this group</param>
        /// <param name="xmove">The x movement of the first entry as compared to [0,0,0]</param>
        /// <param name="ymove">The y movement of the first entry as compared to [0,0,0]</param>
        /// <param name="zmove">The z movement of the first entry as compared to [0,0,0]</param>
        public SpawnGroup(ushort id, ushort color, int xmove, int ymove, int zmove)
        {
            m_id = id;
            m_color = color;
            m_xmove = xmove;
            m_ymove = ymove;
            m_zmove = zmove;
        }

        /// <summary>
        /// Output formatting.
        /// </summary>
        /// <returns>A string of id :: zmove :: color :: xmove :: ymove</returns>
        public override string ToString()
        {
            // Order is id, z, colour, x, y, unlike the constructor's order. For example, (3, 1153,
            // -2, 4, 5) gives "3 :: 5 :: 1153 :: -2 :: 4".
            return (m_id + " :: " + m_zmove + " :: " + m_color + " :: " + m_xmove + " :: " + m_ymove);
        }
    }
}
