using System.Collections.Generic;

namespace Assets._Network.Tools
{
    /// <summary>
    /// Loading progress of the other players by their full name (0 to 1).
    /// </summary>
    public class GameProgressInfo : Dictionary<string, float>
    {
        /// <summary>
        /// The progress of the player, or null when none was reported.
        /// </summary>
        public object GetValue(string fullName)
        {
            float progress;
            if (fullName != null && TryGetValue(fullName, out progress))
                return progress;
            return null;
        }
    }
}
