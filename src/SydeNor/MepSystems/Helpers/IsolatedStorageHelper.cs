/*
 * Checks whether the per-user, per-domain isolated store can be opened. If it cannot, the code
 * rewrites the current AppDomain's evidence so that it carries the assembly location and the
 * MyComputer zone.
 */
using System;
using System.IO.IsolatedStorage;
using System.Security.Policy;
using System.Reflection;
using System.Threading;

namespace SydeNor.MepSystems.Helpers
{
    public class IsolatedStorageHelper
    {
        public void VerifySecurityEvidenceForIsolatedStorage(Assembly assembly)
        {
            bool isIsolatedStorageAccessible = true;
            try
            {
                // The store is opened and disposed at once. Only an IsolatedStorageException
                // changes the outcome; any other exception propagates.
                using (IsolatedStorageFile field = IsolatedStorageFile.GetUserStoreForDomain())
                {
                }
            }
            catch (IsolatedStorageException)
            {
                isIsolatedStorageAccessible = false;
            }

            // Modify the Evidence for default AppDomain by adding the MyComputer Zone Evidence
            if (!isIsolatedStorageAccessible)
            {
                Evidence evidence = Thread.GetDomain().Evidence;
                evidence.AddHostEvidence<Url>(new Url(assembly.Location));
                evidence.AddHostEvidence<Zone>(new Zone(System.Security.SecurityZone.MyComputer));

                // The evidence is assigned by reflection to a non-public field of the domain, so
                // this step depends on that field name existing in the running runtime.
                var domain = Thread.GetDomain();
                //Setting appDomain evidence
                domain.GetType().GetField("_SecurityIdentity", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(domain, evidence);
            }
        }
    }
}
