/*
 * Adds or removes the certificates of a PFX file embedded in the assembly, in the local machine's
 * personal store. InstallCertificates is an iterator, so no work happens until the caller
 * enumerates it. Each thumbprint is yielded right after its certificate is added, while the store
 * is still open. UninstallCertificates walks the same collection and removes the certificates that
 * are present. Both load the collection through CertificateCollectionFromResource, so a failure
 * there reaches the caller as an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using log4net;

namespace DorriNoInstaller
{
    public static class CertificateInstaller
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CertificateInstaller));

        public const string LocalSelfSigned = "local self signed.pfx";

        /// <summary>
        /// Password handed to Import to open the embedded PFX.
        /// </summary>
        private const string CertificatePassword = "CERTIFICATE_PASSWORD_PLACEHOLDER";

        private static X509Store CreateStore()
        {
            // Each call builds a new store object, so install and uninstall each open and close
            // their own handle.
            return new X509Store(StoreName.My, StoreLocation.LocalMachine);
        }

        /// <summary>
        /// Installs the certificates and returns the thumbprints of those that were added to the store.
        /// </summary>
        public static IEnumerable<string> InstallCertificates()
        {
            // Because this is an iterator body, loading and import errors surface on the first
            // MoveNext, not when the method is called.
            X509Certificate2Collection jalmetixCertificates = CertificateCollectionFromResource(LocalSelfSigned);

            X509Store store = CreateStore();
            try
            {
                store.Open(OpenFlags.ReadWrite);

                foreach (X509Certificate2 jalmetixCertificate in jalmetixCertificates)
                {
                    // A certificate already in the store is only logged and not yielded, so a
                    // rerun after a successful install yields nothing.
                    if (store.Certificates.Contains(jalmetixCertificate))
                    {
                        log.Info(
                            $"Store \"{store.Name}\" on \"{store.Location}\" already contains certificate with serial number \"{jalmetixCertificate.SerialNumber}\".");
                    }
                    else
                    {
                        log.Info(
                            $"Adding certificate with serial number \"{jalmetixCertificate.SerialNumber}\" to store \"{store.Name}\" on \"{store.Location}\".");
                        store.Add(jalmetixCertificate);
                        // Yielded only after Add, so the caller can bind each thumbprint before
                        // the next certificate is added.
                        yield return jalmetixCertificate.Thumbprint;
                    }
                }
            }
            finally
            {
                // Runs when enumeration finishes or when the caller disposes the enumerator early,
                // for example by returning from inside its foreach.
                store.Close();
            }
        }

        public static void UninstallCertificates()
        {
            X509Certificate2Collection jalmetixCertificates = CertificateCollectionFromResource(LocalSelfSigned);

            X509Store store = CreateStore();
            try
            {
                store.Open(OpenFlags.ReadWrite);

                foreach (X509Certificate2 jalmetixCertificate in jalmetixCertificates)
                {
                    if (store.Certificates.Contains(jalmetixCertificate))
                    {
                        log.Info(
                            $"Removing certificate with serial number \"{jalmetixCertificate.SerialNumber}\" from \"{store.Name}\" on \"{store.Location}\".");
                        store.Remove(jalmetixCertificate);
                    }
                    else
                    {
                        log.Info(
                            $"Store \"{store.Name}\" on \"{store.Location}\" did not contain certificate with serial number \"{jalmetixCertificate.SerialNumber}\".");
                    }
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// The resource name is "DorriNoInstaller.Certificates." plus the file name. If no
        /// resource has that name, the stream is null and CopyTo throws.
        /// </summary>
        public static X509Certificate2Collection CertificateCollectionFromResource(string name)
        {
            using (Stream bytes = Assembly.GetExecutingAssembly().GetManifestResourceStream("DorriNoInstaller.Certificates." + name))
            {
                // Import needs a byte array, so the resource stream is buffered in memory first.
                MemoryStream test = new MemoryStream();
                bytes.CopyTo(test);
                byte[] certificatePublicBytes = test.ToArray();

                X509Certificate2Collection certificates = new X509Certificate2Collection();
                // MachineKeySet keeps the private key in the machine key store, PersistKeySet
                // keeps it after this object is gone, and Exportable allows it to be exported
                // later.
                certificates.Import(
                    certificatePublicBytes, CertificatePassword,
                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                return certificates;
            }
        }
    }
}
