using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Gives its state as key and value pairs and takes it back from them.
    /// </summary>
    public interface ISaveable
    {
        Dictionary<string, object> GetSaveData();

        void Load(Dictionary<string, object> saveData);
    }
}
