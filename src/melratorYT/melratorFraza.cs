/*
 * Holds one phrase with a usage count, compared and hashed by its exact text so that duplicates
 * collapse in sets and in Distinct. Setting Fraza normalizes the text, while the constructor only
 * HTML-decodes it.
 */
using System;
using System.Linq;
using System.Web;

namespace Multi_Lang_Blaster.melratorYT
{
    [Serializable]
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class melratorFraza : IEquatable<melratorFraza>
    {
        public string Fraza
        {
            // Example: "  hello world" becomes "Hello world. ", while text ending in . ! or ? is
            // kept as it is. A null value throws on Trim.
            set
            {
                fraza = value;
                fraza = fraza.Trim();
                fraza = FirstCharToUpper(fraza);
                if (!fraza.EndsWith(".") && !fraza.EndsWith("!") && !fraza.EndsWith("?"))
                {
                    fraza += ". ";
                }
            }
            get { return fraza; }
        }

        public string FirstCharToUpper(string input)
        {
            if (String.IsNullOrEmpty(input))
                return input;
            return input.First().ToString().ToUpper() + String.Join("", input.Skip(1));
        }
        
        public int occurance = 0;
        private string fraza = "";
        public int notaGoogle = 0;

        public melratorFraza(string fraza)
        {
            this.fraza = HttpUtility.HtmlDecode(fraza);
            occurance = 0;
        }

        public melratorFraza()
        {

        }

        /// <summary>
        /// Ordinal comparison of the stored text; a null other throws inside the try and yields
        /// false.
        /// </summary>
        public bool Equals(melratorFraza other)
        {
            try
            {
                return fraza == other.fraza;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Equal phrases hash alike, so hash sets, dictionaries and Distinct find them.
        public override int GetHashCode()
        {
            return fraza == null ? 0 : fraza.GetHashCode();
        }
    }
}
