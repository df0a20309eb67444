/*
 * Two checkbox filter panels that send their left, middle and right checkbox states through
 * filterChanged, in that order. CharacterFilterPanel defaults to the middle box, forces the right
 * box while the equipment menu is dragging an item, and returns to the middle box on Reset.
 * FilterPanel has an "all" button that checks every box, plus a cyclic index, stepped by
 * SetNextFilter and SetPreviousFilter, that maps four presets onto the boxes.
 */
using System;
using Assets._OutGame;
using _GUI._Daikon.Core;
using UnityEngine;

namespace _GUI._Daikon.Menu.Profile
{
    public class CharacterFilterPanel : UIElement
    {
        public dfCheckbox leftFilter;
        public dfCheckbox middleFilter;
        public dfCheckbox rightFilter;
        public dfButton defaultFilter;
        public dfSprite bar;
        public float barOffset = 0;

        public EquipmentMenu equipmentMenu;
        public event Action<bool, bool, bool> filterChanged;

        protected override void Start()
        {
            base.Start();
            // The middle box is checked before the handlers are attached, so this change never
            // reaches HandleCheckChanged.
            middleFilter.IsChecked = true;
            leftFilter.CheckChanged += HandleCheckChanged;
            middleFilter.CheckChanged += HandleCheckChanged;
            rightFilter.CheckChanged += HandleCheckChanged;
        }

        public override void Show()
        {
            base.Show();
            // Every Show resets the boxes to middle only and sends the state, even when nothing
            // changed.
            leftFilter.IsChecked = false;
            middleFilter.IsChecked = true;
            rightFilter.IsChecked = false;
            UpdateCharacters();
        }

        private void OnDestroy()
        {
            leftFilter.CheckChanged -= HandleCheckChanged;
            middleFilter.CheckChanged -= HandleCheckChanged;
            rightFilter.CheckChanged -= HandleCheckChanged;
        }

        public void Reset()
        {
            // Reset reuses the click handler with null arguments; HandleClick never reads them.
            HandleClick(null, null);
        }

        /// <summary>
        /// Handles the check changed.
        /// </summary>
        /// <param name="control">Control.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
        private void HandleCheckChanged(dfControl control, bool value)
        {
            // While an item is being dragged, any check change forces right only, and this branch
            // sends no filterChanged.
            if (equipmentMenu.IsDraggingItem)
            {
                leftFilter.SetIsChecked(false);
                middleFilter.SetIsChecked(false);
                rightFilter.SetIsChecked(true);
            }
            else
            {
                UpdateCharacters();
            }
        }

        /// <summary>
        /// Handles the click.
        /// </summary>
        /// <param name="control">Control.</param>
        /// <param name="mouseEvent">Mouse event.</param>
        private void HandleClick(dfControl control, dfTouchEventArgs mouseEvent)
        {
            leftFilter.SetIsChecked(false);
            middleFilter.SetIsChecked(true);
            rightFilter.SetIsChecked(false);
            UpdateCharacters();
        }

        /// <summary>
        /// Updates the characters by their type.
        /// </summary>
        public void UpdateCharacters()
        {
            // Nothing is sent when no one has subscribed.
            if (filterChanged != null)
            {
                filterChanged(leftFilter.IsChecked, middleFilter.IsChecked, rightFilter.IsChecked);
            }
        }
    }

    /// <summary>
    /// Unlike CharacterFilterPanel, any mix of boxes is allowed, and every check change is passed
    /// on as it is.
    /// </summary>
    public class FilterPanel : UIElement
    {
        public dfCheckbox leftFilter;
        public dfCheckbox middleFilter;
        public dfCheckbox rightFilter;
        public dfButton allFilter;
        public dfSprite bar;
        public float barOffset = 0;

        public event Action<bool, bool, bool> filterChanged;

        protected override void Start()
        {
            base.Start();
            leftFilter.CheckChanged += HandleCheckChanged;
            middleFilter.CheckChanged += HandleCheckChanged;
            rightFilter.CheckChanged += HandleCheckChanged;
            // The handlers attached in Start are removed in OnDestroy.
            allFilter.Click += HandleClick;
        }

        public override void Show()
        {
            base.Show();
            UpdateCharacters();
        }

        private void OnDestroy()
        {
            leftFilter.CheckChanged -= HandleCheckChanged;
            middleFilter.CheckChanged -= HandleCheckChanged;
            rightFilter.CheckChanged -= HandleCheckChanged;
            allFilter.Click -= HandleClick;
        }

        /// <summary>
        /// Handles the check changed.
        /// </summary>
        /// <param name="control">Control.</param>
        /// <param name="value">If set to <c>true</c> value.</param>
        private void HandleCheckChanged(dfControl control, bool value)
        {
            UpdateCharacters();
        }

        /// <summary>
        /// Handles the click.
        /// </summary>
        /// <param name="control">Control.</param>
        /// <param name="mouseEvent">Mouse event.</param>
        private void HandleClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // The all button checks all three boxes and then reports the state.
            leftFilter.IsChecked = true;
            middleFilter.IsChecked = true;
            rightFilter.IsChecked = true;
            UpdateCharacters();
        }

        /// <summary>
        /// Updates the characters by their type.
        /// </summary>
        public void UpdateCharacters()
        {
            if (filterChanged != null)
            {
                filterChanged(leftFilter.IsChecked, middleFilter.IsChecked, rightFilter.IsChecked);
            }
        }

        /// <summary>
        /// The index of the current preset, kept between 0 and 3 when it is moved by the step
        /// methods.
        /// </summary>
        private int selectedFilter;
        /// <summary>
        /// Presets: 0 checks all boxes, 1 only left, 2 only middle, 3 only right.
        /// </summary>
        private const int filtersCount = 4;
    
        public void SetNextFilter()
        {
            selectedFilter++;
            SetFilter(selectedFilter);
        }
    
        public void SetPreviousFilter()
        {
            selectedFilter--;
            SetFilter(selectedFilter);
        }
    
        public void SetFilter(int id)
        {
            // Wraps by one step. From 0, SetPreviousFilter passes -1, which becomes 4 + -1 = 3;
            // from 3, SetNextFilter passes 4, and 4 % 4 = 0.
            if (id < 0)
            {
                id = filtersCount + id;
            }
            selectedFilter = id % filtersCount;

            // Exactly one of the four branches matches and sets its preset's boxes before the
            // report below.
            if (selectedFilter == 0)
            {
                leftFilter.IsChecked = true;
                middleFilter.IsChecked = true;
                rightFilter.IsChecked = true;
            }
            if (selectedFilter == 1)
            {
                leftFilter.IsChecked = true;
                middleFilter.IsChecked = false;
                rightFilter.IsChecked = false;
            }
            if (selectedFilter == 2)
            {
                leftFilter.IsChecked = false;
                middleFilter.IsChecked = true;
                rightFilter.IsChecked = false;
            }
            if (selectedFilter == 3)
            {
                leftFilter.IsChecked = false;
                middleFilter.IsChecked = false;
                rightFilter.IsChecked = true;
            }
            UpdateCharacters();
        }
    }
}
