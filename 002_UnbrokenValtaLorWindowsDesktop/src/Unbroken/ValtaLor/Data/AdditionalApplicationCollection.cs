namespace Unbroken.ValtaLor.Data
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    /// <summary>
    /// The additional applications of a game: a list kept in order (and written to XML) that also answers the
    /// BlockingCollection calls the code makes on it (TryAdd, Take) and can be set from a BlockingCollection.
    /// </summary>
    public class AdditionalApplicationCollection : List<AdditionalApplicationBase>
    {
        public AdditionalApplicationCollection()
        {
        }

        public AdditionalApplicationCollection(IEnumerable<AdditionalApplicationBase> applications)
            : base(applications)
        {
        }

        /// <summary>Adds the application at the end; false when it is null or already in.</summary>
        public bool TryAdd(AdditionalApplicationBase application)
        {
            if (application == null || Contains(application))
            {
                return false;
            }

            Add(application);
            return true;
        }

        public static implicit operator AdditionalApplicationCollection(BlockingCollection<AdditionalApplicationBase> applications) =>
            applications == null ? null : new AdditionalApplicationCollection(applications);
    }
}
