/*
 * Shows a placeholder sprite in the character list, named by Init's argument.
 */
using _GUI._Daikon.Core;
using UnityEngine;

public class ProfileCharacterListPlaceholder : UIElement {
    public dfSprite sprite;

    public void Init(string placeholderName)
    {
        sprite.SpriteName = placeholderName;
    }
}
