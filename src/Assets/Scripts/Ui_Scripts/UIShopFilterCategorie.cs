/*
 * Holds one shop filter button's category and icon, set through UpdateFilterCategorie, and passes
 * that category to the shop window's OnFilterClick when the button is clicked.
 */
using UnityEngine;
using Ui;

public class UIShopFilterCategorie : MonoBehaviour
{
    
    [SerializeField] UISprite sprite;
    [SerializeField] UIShopWindow window;

    private ItemsManager.ItemCategorieEnum categorie;

    public void OnFilterClick()
    {
        window.OnFilterClick(categorie);
    }

    public void UpdateFilterCategorie(string spriteName, ItemsManager.ItemCategorieEnum newCategorie)
    {
        categorie = newCategorie;
        sprite.spriteName = spriteName;

    }
}
