using System.Collections.Generic;

namespace QuameVio.Smurfs.Collection
{
    /// <summary>A place of the village that holds decorations; it opens at a level.</summary>
    public struct CollectionLocationData
    {
        public string LocationId;
        public int RequiredLevelNumber;
    }

    /// <summary>The collection's locations, filled by the game from its data.</summary>
    public class CollectionLocationDatabase
    {
        public static CollectionLocationDatabase Instance = new CollectionLocationDatabase();

        public List<CollectionLocationData> locations = new List<CollectionLocationData>();

        /// <summary>The location's data, or null when the database has none for it.</summary>
        public CollectionLocationData? GetLocationData(string locationId)
        {
            var index = locations.FindIndex(l => l.LocationId == locationId);
            return index < 0 ? (CollectionLocationData?)null : locations[index];
        }
    }
}
