/*
 * Category header that follows its items as they scroll while staying on screen. Start precomputes
 * the camera's left edge and the header's padded half width. Move, once AssignItems has enabled
 * it, sits on the first item or clamps to the left edge, and moves off with the last item once
 * that passes the edge.
 */
using UnityEngine;

public class ShopCategory : MonoBehaviourEx
{
    public UISprite Image;
    public UILabel Label;
    public GameObject FirstItemInCategory;
    public GameObject LastItemInCategory;
    float scaledHalfWidth;
    float cameraLeftCornerX;
    public bool canMove;
    public int restrictAddition = 10;

    private void Start()
    {
        cameraLeftCornerX = NGUITools.GetWorldCorners(UICamera.mainCamera)[0].x;
        // Half the widget width plus restrictAddition, in world units via the root scale. For
        // example, width 200, addition 10 and scale 0.0025 give 0.275.
        scaledHalfWidth = (UIWidget.width*0.5f+restrictAddition) * UIWidget.root.transform.localScale.x;
    }

    public void SetCategory(ProductShopModel.Category cat)
    {
        Image.color = cat.Color;
        Label.text = LocalizationManager.GetLocalizedString(cat.CategoryNameID) ;
    }

    public void AssignItems(GameObject first, GameObject last)
    {
        FirstItemInCategory = first;
        LastItemInCategory = last;
        canMove = true;
    }

    public void Move()
    {
        if (!canMove)
            return;
        // While the first item is still right of the edge, the header sits on it. Otherwise it
        // stays pinned at the edge.
        if (FirstItemInCategory.transform.position.x - scaledHalfWidth > cameraLeftCornerX)
            transform.position = transform.position.X(FirstItemInCategory.transform.position.x);
        else
            transform.position = transform.position.X(cameraLeftCornerX + scaledHalfWidth);

        // Once the last item has scrolled past the edge, the header follows it off screen.
        if (LastItemInCategory.transform.position.x - scaledHalfWidth < cameraLeftCornerX)
            transform.position = transform.position.X(LastItemInCategory.transform.position.x);
    }
}
