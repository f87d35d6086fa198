/*
 * Short view of a user; ToString gives SID-Domain/Name, so S1, D and N give S1-D/N.
 */
using System.Web;

namespace WindowsAuthorizationService
{
    public class LiteUserVM
    {
        public string Domain { get; set; }

        public string SID { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return $"{SID}-{Domain}/{Name}";
        }
    }
}
