/*
 * Creates one category header per category of the given shop model by cloning a template under
 * this object, and keeps the created ShopCategory components.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopCategoriesWidget : MonoBehaviourEx
{
    public GameObject CategoryTemplate;
    public ProductShopModel.Category CurrentCategory;
    [SerializeField]
    private ProductShopModel productShopModel;
    public List<ShopCategory> Categories = new List<ShopCategory>();

    public void Init(ProductShopModel shopModel)
    {
        productShopModel = shopModel;
        InstantiateCategories();
        // The template is hidden only after cloning, so the clones are created active.
        CategoryTemplate.gameObject.SetActive(false);
    }

    public void InstantiateCategories()
    {
        for (int i = 0; i < productShopModel.Categories.Count; i++)
        {
            var category = Instantiate(CategoryTemplate, transform).GetComponent<ShopCategory>();
            category.SetCategory(productShopModel.Categories[i]);
            Categories.Add(category);
        }
    }
}
