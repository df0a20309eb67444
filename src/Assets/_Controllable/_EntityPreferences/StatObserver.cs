/*
 * Watches one SimplePreference and reports changes in its full value through onFullValueChanged,
 * passing the value before and after; a recalculation that leaves the full value equal is not
 * reported.
 */
using Assets._Controllable.BasicEntity;

namespace Assets._Controllable._EntityPreferences
{
    internal class StatObserver
    {
        public delegate void FullValueChangedHandler(SimplePreference preference, float fullValueBefore, float fullValueNow);

        /// <summary>
        /// Starts at 0, so the first report gives 0 as the before value.
        /// </summary>
        private float lastFullValue;
        private Entity entity;
        private SimplePreference preference;

        public event FullValueChangedHandler onFullValueChanged;

        public StatObserver(Entity entity, SimplePreference pref)
        {
            this.entity = entity;
            preference = pref;
            pref.onPreferenceBoostRecalculated += pref_onPreferenceBoostRecalculated;
        }

        private void pref_onPreferenceBoostRecalculated(SimplePreference pref)
        {
            // Reading FullValue runs BoostCheck, which may drop expired boosts before the value is
            // compared.
            var curFullValue = pref.FullValue;

            if (lastFullValue != curFullValue)
            {
                if (onFullValueChanged != null)
                {
                    onFullValueChanged(pref, lastFullValue, curFullValue);
                }

                lastFullValue = curFullValue;
            }
        }

        /// <summary>
        /// Detaches the handler from the preference when the observer is finalized.
        /// </summary>
        ~StatObserver()
        {
            if (preference != null)
            {
                preference.onPreferenceBoostRecalculated -= pref_onPreferenceBoostRecalculated;
            }
        }
    }
}
