/*
 * Declares PageHeroLore, a Page that adds no members.
 */
namespace Assets._GUI._Daikon.Menu.Shop.Page
{
    public class PageHeroLore : Page
    {        
    }
}
