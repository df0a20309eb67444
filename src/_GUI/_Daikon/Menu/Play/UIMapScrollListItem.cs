/*
 * One entry in a map list. It holds a Map and its button, and reports a selection to a delegate
 * supplied by its owner, either on a mouse-up without a drag or through Select.
 */
using _GUI._Daikon.Core;

using Assets.maps;



namespace _GUI._Daikon.Menu.Play
{
    public class UIMapScrollListItem : UIElement
    {
        public string mapName;
        Map map;
        dfButton button;
        private OnClickDelegate onClickDelegate;
        private bool dragged = false;
        
        #region Initialization

        /// <summary>
        /// Looks up the map by the mapName field and uses the dfButton on this object.
        /// </summary>
        public void Init(OnClickDelegate onClick)
        {
            map = MapManager.instance.GetMap(mapName);
            button = this.GetComponent<dfButton>();
            onClickDelegate = onClick;

            dragged = false;
        }

        /// <summary>
        /// Takes the map and button from the caller and shows the map's name as the button text.
        /// </summary>
        public void Init(dfButton button, Map map, OnClickDelegate onClick) {
            this.map = map;
            this.button = button;
            this.button.Text = map.mapName;
            onClickDelegate = onClick;
            dragged = false;
        }

        #endregion

        /// <summary>
        /// Reports the entry as chosen without a mouse event. One of the Init overloads must have
        /// set the delegate first.
        /// </summary>
        public void Select() {
            onClickDelegate(map, button);
        }

        #region Event Handlers
        void OnClick(dfControl sender, dfMouseEventArgs args)
        {
            args.Use();
            onClickDelegate(map, button);
        }

        /// <summary>
        /// Only a mouse-up with no drag since the previous mouse-up counts as a click.
        /// </summary>
        void OnMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (!dragged)
            {
                OnClick(control, mouseEvent);
            }
            dragged = false;
        }

        void OnDragStart(dfControl control, dfDragEventArgs dragEvent)
        {
            dragged = true;
        }
        #endregion

        #region Public API

        public override void Initialize()
        {
            base.Initialize();
            button = this.GetComponent<dfButton>();
        }

        public delegate void OnClickDelegate(Map map, dfButton button);
        #endregion
    }
    
}
