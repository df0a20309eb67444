using System.Collections.Generic;

namespace Galmetec.ServerEngine.Client.Model
{
    /// <summary>The heroes free to play this week, by entity name.</summary>
    public class HeroRotation
    {
        public HeroRotation()
        {
            Characters = new List<string>();
        }

        public List<string> Characters { get; set; }
    }
}
