/*
 * Names three ways of preparing the database, implicitly numbered zero through two.
 */
namespace DorriNo.StandaloneApp.Backend.Initialisation.Database
{
    internal enum DatabaseCreationMode
    {
        TryAttachThenCreate,
        Create,
        Attach,
    }
}
