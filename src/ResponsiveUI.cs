/*
 * Adjusts a UI element to the screen height when it wakes, using difference = orthographic size −
 * 480. For example, a size of 568 gives 88, which moves Up elements by +88 and Down elements by
 * −88. Any linked scroll view, its clipping and the linked sprite also grow by the same amount.
 */
using UnityEngine;

public class ResponsiveUI : MonoBehaviour {
    public enum SnapDirection {Up=0, Down, Manual};
    public SnapDirection direction;

    public float shortY;
    public float tallY;

    public exUIScrollView scrollViewUpdate;
    public exSprite spriteUpdate;

    void Awake () {
        float difference = Camera.main.orthographicSize - 480f;
                  
        int dir = 1;
        if(direction == SnapDirection.Down)
            dir = -1;

        transform.localPosition = new Vector3(0, dir*difference, 0);
        
        // Manual replaces the offset position above with a fixed y: shortY when the size is 512 or
        // less, tallY otherwise.
        if(direction == SnapDirection.Manual) {
            if(Camera.main.orthographicSize <= 512f)
                transform.localPosition = new Vector3(0, shortY, 0);
            else
                transform.localPosition = new Vector3(0, tallY, 0);

        }
                  
        if(scrollViewUpdate) {
        	scrollViewUpdate.height += difference;
        	if(scrollViewUpdate.GetComponent<exClipping>())
        		scrollViewUpdate.GetComponent<exClipping>().height += difference;
        }

        if(spriteUpdate)
            spriteUpdate.height += difference;
    }	
}
