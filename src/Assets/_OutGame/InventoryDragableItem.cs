/*
 * A dfGUI sprite stands for one inventory item that the player can drag between inventory grid
 * pages and equipment slots, or drop to salvage. Init must run first: it binds the sprite to the
 * menu, sizes it from the grid cell size, and places it either in its slot or at its grid cell.
 * OnDragStart records the current parent and position, enlarges the sprite and moves it under the
 * shared drag control. Update then keeps it under the mouse or the tracked touch. OnDragEnd
 * restores the size and calls TryPlaceItem, which asks EquipmentMenu to place the item, then to
 * salvage it, and otherwise puts it back where it was.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Model;
using ItemGenerator;
using Assets._Others.Tools;
using System.Linq;
using Assets._Scripts.Gui;


namespace Assets._OutGame {
    public class InventoryDragableItem : MonoBehaviour
    {
        /// <summary>
        /// Owning menu; it is consulted for drag permission, placement, salvage, the tooltip and
        /// the current hero.
        /// </summary>
        public EquipmentMenu equipmentMenu;
        
        [HideInInspector]
        public dfTextureSprite Control;
        /// <summary>
        /// Set at drag start so Update keeps the grab point under the pointer; the y part adds the
        /// pointer instead of subtracting it because Update computes offset.y minus pointer y.
        /// </summary>
        private Vector2 offset;
        public bool isDragging;
        private bool isDraggingWithMouse;
        /// <summary>
        /// Index into Input.touches of the first touch that had not ended or been cancelled at drag
        /// start; if none qualifies it keeps its previous value.
        /// </summary>
        private int touchDragging;
        /// <summary>
        /// Position before the drag, used to put the item back after a failed drop, in
        /// EquipmentMenuHide and in SetToStartPosition.
        /// </summary>
        private Vector3 startPosition;
        public EquipmentItemType itemType;
        public EquipmentSlot equippedSlot;
        public bool isEquipped = false;
        private Transform parent;
        /// <summary>
        /// Parent before the drag; a failed drop re-adds the control here.
        /// </summary>
        private dfControl parentControl;
        /// <summary>
        /// Growth factor while dragging; drag end recomputes the size from the grid cell size
        /// instead of dividing by this.
        /// </summary>
        private float draggingScale = 1.3f;
        /// <summary>
        /// Control that holds the sprite while it is being dragged.
        /// </summary>
        private InventoryCommonDrag dragItemControlParent;
        public dfControl Border2On2, Border2On3, Border1On1;
        public Item item;
        public Material TintMaterial;
        public dfControl Highlight;

        /// <summary>
        /// Pixel size of one grid cell; sizes and grid positions are cell counts times these.
        /// </summary>
        private uint widthBase;
        private uint heightBase;
        bool isCompatible;

        public Item Item{
            get{ return item;}
        }

        private dfControl _mainControl;
        
        /// <summary>
        /// Must be called before any other member, since it fetches Control and stores the menu,
        /// cell sizes and drag parent.
        /// </summary>
        public void Init(Item item, uint widthBase, uint heightBase, EquipmentMenu equipmentMenu, EquipmentSlot slot, InventoryCommonDrag controlToParent) {
            Control = base.GetComponent<dfTextureSprite>();
            // Points the binding at the menu's IsNotDraggingItem member; Unbind followed by Bind
            // attaches it to the newly assigned source.
            dfPropertyBinding binding = GetComponent<dfPropertyBinding>();
            binding.DataSource = new dfComponentMemberInfo();
            binding.DataSource.Component = equipmentMenu.gameObject.GetComponent(typeof(EquipmentMenu));
            binding.DataSource.MemberName = "IsNotDraggingItem";
            binding.Unbind();
            binding.Bind();
            
            Control.Texture = item.Texture;
            // Each item gets its own copy of the tint material, so tinting one icon leaves the
            // others unchanged.
            Control.Material = new Material(TintMaterial); 
            
            UIColors.instance.SetupIconTint(item, Control);

            this.isDragging = false;
            this.equipmentMenu = equipmentMenu;
            //Name of game object is naem of item
            this.gameObject.name = item.ItemName;
            //Set items type
            this.itemType = item.ItemType;

            //Size of item on inventory
            this.widthBase = widthBase;
            this.heightBase = heightBase;
            // For example, a 64 by 64 cell and an item of size 2 by 3 give a 128 by 192 sprite.
            this.Control.Size = new Vector2(widthBase*item.Size.x, heightBase*item.Size.y);
            
            //Control to which item will be parent until it is dragged
            this.dragItemControlParent = controlToParent;
            
            this.item = item;
                     
            //add to slot           
            if (slot != null) {
                // An equipped item sits at its slot's origin.
                isEquipped = true;
                equippedSlot = slot;
	            // reset temp pos
	            Control.RelativePosition = Vector3.zero;
            } else {
                // A grid item at cell (3, 1) with 64-pixel cells goes to (192, 64).
                Control.RelativePosition = new Vector3(widthBase * item.Position.x, heightBase * item.Position.y,0);
            }

            // Set through the property so that the matching tint is applied at once.
            IsCompatible = EquipmentMenu.IsItemCompatibleWithHero(equipmentMenu.CurrentHero, item);

            Control.Click += OnMouseClick;
            Highlight.Size = new Vector2(widthBase*item.Size.x, heightBase*item.Size.y);

            // With a gamepad, the highlight starts hidden until the item is selected.
            if(InputManager.InputType == InputType.Pad)
            {
                Deselect();
            }
        }

        /// <summary>
        /// Cell ranges are inclusive: an item at PosX 2 with SizeX 2 covers columns 2 and 3.
        /// </summary>
        public bool IsItemOnPosition(Vector2 pos) {
            if (pos.x >= item.PosX && pos.x <= item.PosX + item.SizeX - 1 &&
                pos.y >= item.PosY && pos.y <= item.PosY + item.SizeY - 1) {
                return true;
            }
            return false;
        }
        public bool IsCompatible {
            get {
                return isCompatible;
            }
            // A compatible item gets its normal icon tint; an incompatible one gets the
            // compatibility tint instead.
            set {

                isCompatible = value;
                if (isCompatible) {
                    UIColors.instance.SetupIconTint(Item, Control);
                } else {
                    UIColors.instance.SetCompatibilityTint(Item, isCompatible, Control);
                }
            }
        }

        public void Remove() {
            // The click handler is removed before the object is destroyed.
            Control.Click -= OnMouseClick;
            Control.Parent.RemoveControl(Control);
            Destroy(this.gameObject);
        }

        public void OnDragStart(dfControl source, dfDragEventArgs args) {
            if(Control == null)
            {
	            Control = GetComponent<dfTextureSprite>();
	        }
            // The drag is refused while the menu forbids dragging or another item is already being
            // dragged. The state is set to CancelledNoTarget and the drag-end path of the control
            // is run.
            if(!equipmentMenu.CanDrag || equipmentMenu.IsDraggingItem)
            {
                args.State = dfDragDropState.CancelledNoTarget;
                Control.OnDragEnd(args);
                args.Use();
                return;
            }

            Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.ITEM_PICKUP);
            
            // The sprite grows before offset is computed, so offset uses the enlarged size.
            Control.Size = new Vector2(Control.Size.x * draggingScale, Control.Size.y * draggingScale);
            equipmentMenu.SetCurrentItem(Item);            
            this.isDragging = true;
            
            // A mouse button held at drag start means a mouse drag; otherwise the first live touch
            // is tracked.
            if(Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {                
                isDraggingWithMouse = true;
            }
            else
            {
                for (int i = 0; i < Input.touches.Count(); i++) {
                    var touch = Input.touches[i];
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
                        touchDragging = i;
                        break;
                    }
                }
                isDraggingWithMouse = false;
            }
            HideTooltip();
            
            args.State = dfDragDropState.Dragging;
            args.Use();
            
            startPosition = Control.Position;
            parent= this.gameObject.transform.parent;
            parentControl = Control.Parent;
            // The sprite leaves its page or slot for the shared drag control; parent and position
            // were saved first so that they can be restored.
            Control.Parent.RemoveControl(Control);
            dragItemControlParent.Control.AddControl(Control);
            // The (draggingScale - 1) * Size / 2 term shifts the grab point. For a 100-wide item
            // enlarged to 130, it is 0.3 * 130 / 2 = 19.5.
            offset = new Vector2(Control.Position.x - Control.GetManager().ScreenToGui(Input.mousePosition).x - (draggingScale - 1)*Control.Size.x/2,
                Control.Position.y + Control.GetManager().ScreenToGui(Input.mousePosition).y + (draggingScale - 1)*Control.Size.y/2);
            // Bringing the sprite to the front waits one frame, until after the reparenting.
            StartCoroutine(BringToFront());
        }

        private IEnumerator BringToFront()
        {
            yield return null;
            Control.BringToFront();
            Control.OnParentChanged();
        }

        public void OnDragEnd(dfControl source, dfDragEventArgs args) {
            // Returns early when no drag of this item is in progress.
            if( !isDragging)
                return;
            
            Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.ITEM_DROP);
            // The unscaled size is restored before placement, so CanPlaceItem sees the grid
            // footprint.
            Control.Size = new Vector2(widthBase * Item.Size.x, heightBase * Item.Size.y);
            isDragging = false;
            isDraggingWithMouse = false;
            args.State = dfDragDropState.None;
            args.Use();
            EquipmentSlot slotToPlace;
            Vector3 positionToPlace;
            int pageToPlace;
            // TryPlaceItem applies its own result, so the out values are not used here.
            TryPlaceItem(out slotToPlace, out positionToPlace, out pageToPlace);
	        StartCoroutine(Refresh(Control));
        }

        /// <summary>
        /// Clicks open the tooltip only when the item is not being dragged.
        /// </summary>
        public void OnMouseClick(dfControl control, dfMouseEventArgs mouseEvent) {
            if (isDragging == false) {
                ShowTooltip();
            }
        }
        public void ShowTooltip()
        {
            equipmentMenu.InventoryItemTooltip.Show(item, this ,equipmentMenu.CurrentHero.HeroInitDataValues.energyType );
        }

        public void HideTooltip()
        {
            equipmentMenu.InventoryItemTooltip.Hide();
        }

        /// <summary>
        /// Puts the control on the given page of the slot at a relative position and clears the
        /// equipped state; unlike Equip, it does not touch the slot's Mark.
        /// </summary>
        public void SetPosition(EquipmentSlot slotToPlace, Vector3 positionToPlace, int pageToPlace)
        {
	        // control was parented to slotToPlace.Slot - now move it as we need it
	        slotToPlace.Slot.Controls[pageToPlace].AddControl(Control);
	        this.Control.RelativePosition = positionToPlace;

	        isEquipped = false;
	        equippedSlot = null;
        }
        
        /// <summary>
        /// Has three outcomes: placed through Equip, salvaged and hidden, or returned to its
        /// pre-drag parent and position. autoIntersects and forcedPosition are passed straight to
        /// CanPlaceItem.
        /// </summary>
        public void TryPlaceItem(out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool autoIntersects = false, Vector3 forcedPosition = default(Vector3))
        {
            bool placed = equipmentMenu.CanPlaceItem(Control, item, item.Size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace, false, autoIntersects, forcedPosition);
            
            if (placed) {
                Equip(slotToPlace, positionToPlace, pageToPlace);
            } else if (equipmentMenu.TrySalvageItem(Control, item, false)) {
                equipmentMenu.SalvageItem(this);
                Hide();
            } else {
                // if we couldn't place item in the panel / salvage it - restore control's parent
                parentControl.AddControl(Control);
                this.Control.Position = startPosition;
            }

                                    
            Control.BringToFront();
            
            // Clears the menu's current item in every outcome, then lays out the menu.
            equipmentMenu.SetCurrentItem(null);
            equipmentMenu.PerformLayoutOnControls();
            
            // Hide and show here is used to rebake panel with layout
            Hide();
            Show();
            
            // The control is invalidated again at the end of the frame, after the layout above has
            // run.
            StartCoroutine(DelayedFullPerformLayout());
        }

        
        private IEnumerator DelayedFullPerformLayout() {
            yield return new WaitForEndOfFrame();
            Control.Invalidate();
        }

        /// <summary>
        /// place it on the panel.
        /// </summary>
        public void Equip(EquipmentSlot slotToPlace, Vector3 positionToPlace, int pageToPlace)
        {
        	// prev control was removed, we have positionToPlace in exact coords - so setting it is correct
        	
            // add as child to inventory panel
            if (slotToPlace.ItemType == EquipmentItemType.None)
            {
                // An ItemType of None marks an inventory grid page, so the item goes onto the
                // chosen page at the exact position; otherwise the branch below equips it into the
                // slot.
                slotToPlace.Slot.Controls[pageToPlace].AddControl(Control);
                this.Control.Position = positionToPlace;
                // The last index in the parent draws the item above its siblings.
                this.Control.ZOrder = this.Control.Parent.Controls.Count - 1;
                if (isEquipped) {
                    // Moving an item from an equipment slot back to the grid shows that slot's
                    // Mark again.
                    equippedSlot.Mark.Show();
                    isEquipped = false;
                    equippedSlot = null;
                }
                // Layout runs now and again at the end of the frame.
                StartCoroutine(DelayedPerformLayout());
                Control.PerformLayout();
            } else {
                // Equipped items sit at the origin of the slot's parent, and the slot's Mark is
                // hidden while it is occupied.
                slotToPlace.Slot.Parent.AddControl(Control);
                slotToPlace.Mark.Hide();
                this.Control.Position = Vector3.zero;
                this.Control.ZOrder = this.Control.Parent.Controls.Count - 1;
                isEquipped = true;
                equippedSlot = slotToPlace;
                StartCoroutine(DelayedPerformLayout());
                Control.PerformLayout();
            }
        }

        private IEnumerator DelayedPerformLayout() {
            yield return new WaitForEndOfFrame();
            Control.PerformLayout();
        }

        /// <summary>
        /// Re-renders the GUI manager once the frame has finished.
        /// </summary>
        private IEnumerator Refresh(dfControl button) {
            yield return new WaitForEndOfFrame();
            button.GUIManager.Render();
        }

        /// <summary>
        /// Places the item without a drag, passing true to CanPlaceItem. Returns the slot used, or
        /// null when the item could not be placed.
        /// </summary>
        public EquipmentSlot ForceEquip()
        {
            EquipmentSlot slotToPlace;
            Vector3 positionToPlace;
            int pageToPlace;
            if(equipmentMenu.CanPlaceItem(Control, item, item.Size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace, true)){
                Equip(slotToPlace, positionToPlace, pageToPlace);
                equipmentMenu.SetCurrentItem(null);
                equipmentMenu.PerformLayoutOnControls();
                return slotToPlace;
            }
            return null;
        }
        /// <summary>
        /// Salvages the item without a drag, passing true to TrySalvageItem. Returns whether it was
        /// salvaged.
        /// </summary>
        public bool ForceSalvage()
        {
			if(equipmentMenu.TrySalvageItem(Control, item, true)) {
                equipmentMenu.SalvageItem(this);
                equipmentMenu.SetCurrentItem(null);
                equipmentMenu.PerformLayoutOnControls();
                return true;
            }
            return false;
        }

        private void OnCloseSalvagePopup(bool dontshowagain)
        {
            // Choosing "don't show again" stores 1 under the salvage popup key and saves the
            // prefs.
            if (dontshowagain)
            {
                GalmetecPrefs.SetInt(PrefsKeys.ArmorSalvagePopup, 1, ContainerType.Prefs);
                GalmetecPrefs.Save();
            }
        }

        /// <summary>
        /// Does nothing unless a drag is in progress; otherwise it moves the sprite to follow the
        /// pointer every frame.
        /// </summary>
        private void Update()
        {
            //Dragging
            if(!isDragging)
                return;
	        
            if(Control == null)
            {
                Control = GetComponent<dfTextureSprite>();
            }
            Vector2 position = Vector2.zero;

            if(isDraggingWithMouse)
            {
                position = Input.mousePosition;
            }
            else
            {
                // If the tracked touch no longer exists, position stays Vector2.zero.
                if(Input.touchCount >= touchDragging + 1)
                {
                    position = Input.GetTouch(touchDragging).position;
                }
            }

            var par = Control.GetManager().ScreenToGui(position);
            // x is the pointer plus offset, while y is offset minus the pointer, matching how
            // offset was built.
            Control.Position = new Vector2(par.x + offset.x, offset.y - par.y);
        }

        public void EquipmentMenuHide()
        {
            // Stops an unfinished drag without placing the item, restoring its parent, position
            // and unscaled size.
            if(isDragging)
            {
                isDragging = false;
                parentControl.AddControl(Control);
                this.Control.Position = startPosition;
                this.Control.Size = new Vector2(widthBase * Item.Size.x, heightBase * Item.Size.y);
            }
        }

        public bool IsEquipped { get { return isEquipped; } }

        public void Select()
        {
            Highlight.Show();
        }
        public void Show(){
            Control.Show();
        }

        public void Deselect()
        {
            Highlight.Hide();
        }

        public void Hide() {
            Control.Hide();
        }

        public void SetToStartPosition() {
	        // A grid item takes its page control from the item's PageNo; an equipped item reuses
	        // the saved parentControl.
	        if (!IsEquipped) {
		        parentControl = GetParentControl(item);
	        }
	        
            if (parentControl == null) {
                Debug.LogError("Couldnt place item in old position after salvage!");
                return;
            }
            
            parentControl.AddControl(Control);
            
            if (IsEquipped) {
                Control.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                Control.ZOrder = parentControl.Controls.Count - 1;
            } else if (startPosition == Vector3.zero) {
                Control.RelativePosition = startPosition;
            } else {
                Control.Position = startPosition;
            }
        }

        /// <summary>
        /// Looks up the page control for the item's PageNo through the menu.
        /// </summary>
        private dfControl GetParentControl(Item tmpitem) {
            //Sort item on right page
            return equipmentMenu.GetPageControl(tmpitem.PageNo);
        }



    }
}
