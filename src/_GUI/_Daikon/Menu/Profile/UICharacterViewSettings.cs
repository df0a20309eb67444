/*
 * Serializable group of four colours and one directional light intensity, holding data only.
 */
using UnityEngine;

namespace _GUI._Daikon.Menu.Profile {
    [System.Serializable]
    public class UICharacterViewSettings {
        public Color gradientColor;
        public Color heroParticlesColor;
        public Color ambientColor;
        public Color directionalColor;
        public float directionalIntensity;
    }
}
