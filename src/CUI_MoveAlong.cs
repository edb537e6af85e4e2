/*
 * Each frame pushes the RectTransform right by one hundredth of its own x position, so it speeds
 * up the further right it is; at x = 200 it moves 2 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUI_MoveAlong : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        (transform as RectTransform).anchoredPosition = new Vector2((transform as RectTransform).anchoredPosition.x + (transform as RectTransform).anchoredPosition.x / 100, (transform as RectTransform).anchoredPosition.y);
        // Once past the parent's width the element wraps back to x = 20; with a width of 500, an x
        // of 505 resets to 20.
        if((transform as RectTransform).anchoredPosition.x > (transform.parent as RectTransform).rect.width)
            (transform as RectTransform).anchoredPosition = new Vector2(20, (transform as RectTransform).anchoredPosition.y);

    }
}
