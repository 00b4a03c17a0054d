/*
 * Holds a colour either as a name or as a packed 0xRRGGBB integer, and Type says which of the two
 * fields is in use. Equality, hashing and the text form all switch on Type. So a named colour and
 * an RGB colour never compare equal, even when they describe the same colour.
 */
using System;

namespace BarModel
{
    public struct BMColor
    {
        public enum ColorType
        {
            Named,
            RGB
        }
        public ColorType Type;
        public string Name;
        public int RGB;

        public BMColor(string name)
        {
            Type = ColorType.Named;
            Name = name;
            RGB = 0;
        }

        public BMColor(int value)
        {
            Type = ColorType.RGB;
            RGB = value;
            Name = "";
        }
    
        /// <summary>
        /// Each shift moves its channel into the low byte, and the byte cast drops the higher bits.
        /// For 0x336699, R is 0x33, G is 0x66 and B is 0x99, and ToString gives "#336699".
        /// </summary>
        public byte R { get { return (byte)((RGB >> 16)); } }

        public byte G { get { return (byte)((RGB >> 8)); } }

        public byte B { get { return (byte)((RGB >> 0)); } }
  
        public override bool Equals(object obj)
        {
            if (obj is BMColor)
            {
                BMColor other = (BMColor)obj;
                if (Type != other.Type)
                    return false;
                switch (Type)
                {
                    case ColorType.Named:
                        return Name == other.Name; 
                        
                    case ColorType.RGB:
                        return RGB == other.RGB;
                }
                return false;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// The hash follows the same field that Equals compares, so equal colours hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            switch(Type)
            {
                case ColorType.Named:
                    return Name.GetHashCode();

                case ColorType.RGB:
                    return RGB;

                default:
                    return base.GetHashCode();
            }
        }

        public override string ToString()
        {
            switch (Type)
            {
                case ColorType.Named:
                    return Name;
                case ColorType.RGB:
                    return String.Format("#{0:X2}{1:X2}{2:X2}", R, G, B);
                default:
                    return base.ToString();
            }
        }
    }
}
