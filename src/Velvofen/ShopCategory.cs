/*
 * Builds one shop section. It sets the title, removes the previous item views, creates one
 * ShopItem per data entry stacked downward by hand through anchoredPosition, then resizes the
 * items container to fit. The caller receives the container's height so it can place categories
 * below each other.
 */
namespace Velvofen {

    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("UI Components/Shop Category")]
    public class ShopCategory : MonoBehaviour {

        [SerializeField]
        private Text textGroupTitle;

        [SerializeField]
        [NonNull]
        private ScrollRect itemsScrollRect;

        [SerializeField]
        [NonNull]
        private RectTransform itemsGroup;

        [SerializeField]
        private float afterTitleOffset = 4.0f;

        public float Init (ShopItemData[] itemsData, ShopItem itemPrefab, float itemsMargin, float itemsOffset, string groupTitle) {
            if (this.textGroupTitle != null) {
                this.textGroupTitle.text = groupTitle;
            }

            // The title's parent object is spared so the title survives the rebuild; without a
            // title, every child is removed.
            Utility.DestroyAllChildrenExcept (
                this.itemsGroup.gameObject,
                this.textGroupTitle != null ? this.textGroupTitle.transform.parent.gameObject : null
            );

            int count = itemsData.Length;
            float prefabHeight = itemPrefab.GetComponent<RectTransform>().rect.height;

            // The first item starts below the title's height plus afterTitleOffset; y grows
            // negative going down.
            Vector2 currentOffset = new Vector2 (
                0.0f,
                -this.afterTitleOffset -
                    (this.textGroupTitle != null ?
                        this.textGroupTitle.rectTransform.rect.height :
                        0.0f)
            );
            ShopItem currentItem = null;
            ShopItem[] items = new ShopItem[count];

            for (int i = 0; i < count; i++) {
                currentItem = Object.Instantiate (itemPrefab);
                currentItem.transform.SetParent (this.itemsGroup, false);
                currentItem.transform.GetComponent<RectTransform> ().anchoredPosition = currentOffset;
                currentItem.SetItemData (itemsData[i]);
                items[i] = currentItem;

                // Example: prefab height 100 and margin 10 place the items at y0, y0-110, y0-220
                // and so on.
                currentOffset.y -= prefabHeight + itemsMargin;
            }

            float height = 0.0f;

            if (currentItem != null) {
                // The last item's bottom edge offset, a negative number, gives the stacked height,
                // and its absolute value becomes the container height. With no items, the
                // container keeps its previous size and position.
                height = currentItem.GetComponent<RectTransform>().offsetMin.y;
                this.itemsGroup.anchoredPosition = new Vector2 (
                    this.itemsGroup.anchoredPosition.x,
                    -itemsOffset
                );

                this.itemsGroup.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, Mathf.Abs (height));
            }

            // Scrollbar fix

            Scrollbar scroll = this.itemsScrollRect.verticalScrollbar;
            if (scroll != null) {
                // Resets the scrollbar to 1, the top end for the default bottom-to-top direction.
                scroll.value = 1;
            }

            float itemsHeight = this.itemsGroup.rect.height;

            if (Mathf.Abs (itemsHeight) > this.itemsGroup.rect.height) {
                this.itemsGroup.offsetMin = new Vector2 (
                    this.itemsGroup.offsetMin.x,
                    -itemsHeight + this.itemsGroup.rect.height
                );
            }

            // Returns the container's rect height after the resize.
            return itemsHeight;
        }

    }

}
