using System;

namespace Module0
{
    /// <summary>
    /// A keyword suggestion and the site it came from. Suggestions are equal by text alone, so a
    /// list drops a repeated suggestion through Contains.
    /// </summary>
    public class Itemz : IEquatable<Itemz>
    {
        public string text = "";
        public string source = "";

        public Itemz(string text, string source)
        {
            this.text = text;
            this.source = source;
        }

        public bool Equals(Itemz other)
        {
            try
            {
                return text == other.text;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
