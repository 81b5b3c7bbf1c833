// Stand-in for the SDK's sign-in service with its cloud (a licence check): here it always refuses, and its
// public request table carries no key. Key downloads work once a caller stores an answer with AuthResult.setResult.
using System;
using System.Collections;

namespace branerix
{
    public class Auth
    {
        /// <summary>True while a sign-in is under way; this stand-in answers at once, so never.</summary>
        public static bool isinAuth;

        public static void authRequest(Action success, Action<string> fail)
        {
            fail("sign-in service not available");
        }

        /// <summary>The fields every cloud request starts with.</summary>
        public static Hashtable getPublicTable()
        {
            return new Hashtable();
        }
    }
}
