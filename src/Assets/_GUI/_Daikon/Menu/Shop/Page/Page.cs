/*
 * Abstract Unity component that serves as the base for shop pages, holding one label for a title
 * and one for a description.
 */
using Assets._Manager;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public abstract class Page : MonoBehaviour
    {
        public dfLabel Title;
        public dfLabel Description;
    }
}
