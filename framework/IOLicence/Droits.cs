/*
 * Keeps a user's rights in a set, so duplicates collapse, and answers whether all of the requested
 * rights, or at least one of them, are present.
 */
using System.Collections.Generic;
using System.Linq;

namespace IOLicence
{
    /// <summary>
    /// Droits d'un utilisateur (ceux de son profil)
    /// </summary>
    public class Droits
    {
        private readonly HashSet<CSTRights> _Droits;

        public Droits(IEnumerable<CSTRights> droits)
        {
            _Droits = new HashSet<CSTRights>(droits);
        }

        public bool ContainsAll(params CSTRights[] droits)
        {
            // With no arguments, All returns true; with no arguments, ContainsAtLeastOne returns
            // false.
            return droits.All(_Droits.Contains);
        }

        public bool ContainsAtLeastOne(params CSTRights[] droits)
        {
            return droits.Any(_Droits.Contains);
        }
    }
}
