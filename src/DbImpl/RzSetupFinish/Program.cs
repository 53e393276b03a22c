/*
 * Checks that the process runs with an administrator token, then makes sure a folder under the
 * machine-wide application data directory exists and adds an Allow rule giving the world SID full
 * control over it. Main builds the path and does the role check before calling setPermission.
 * Failures in either step are written to the console and not rethrown.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Ixtelin.SetupUtilities
{
    internal class Program
    {
        private static void setPermission(String folderName)
        {
            try
            {
                if (!Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);

                // The translated name is only used in the log line; the rule itself is built from
                // the SID.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                IdentityReference identity = everyone.Translate(typeof(NTAccount));
                Console.WriteLine("Grant full access to [{0}] on folder {1}", identity, folderName);
                DirectorySecurity security = Directory.GetAccessControl(folderName);
                FileSystemRights rights = FileSystemRights.FullControl;
                // With these flags and no propagation flags, the rule covers this folder, its
                // subfolders and its files.
                InheritanceFlags inherit = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                PropagationFlags propagationFlags = PropagationFlags.None;
                AccessControlType type = AccessControlType.Allow;

                FileSystemAccessRule rule = new FileSystemAccessRule(everyone, rights, inherit, propagationFlags, type);

                // AddAccessRule adds to the entries already read from the folder, so they remain
                // in place.
                security.AddAccessRule(rule);
                Directory.SetAccessControl(folderName, security);
            }
            catch (Exception err)
            {
                Console.WriteLine("setPermission failed:: name={0}, err={1}", folderName, err.Message);
            }
        }

        private static void Main(string[] args) {
            try
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    Console.WriteLine("{0} - not admin - quitting", identity.Name);
                    // The process ends here with exit code -1, so setPermission never runs for a
                    // non-admin user.
                    Environment.Exit(-1);
                }

                setPermission(Path.Combine(path, @"Ixtelin", @"InGameEngine"));
            }
            catch (Exception err)
            {
                Console.WriteLine("SetupFinish failed, {0}\r\n{1}", err.Message, err.StackTrace);
            }
        }
    }
}
