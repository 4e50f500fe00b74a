using UnityEngine;

public class SizeToContent : MonoBehaviour {
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    public Transform target;
    public Transform content;
    public Direction direction;
    public float offset;



    void Update() {
        Vector3 scale = target.localScale;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(content);

        switch (direction)
        {
        case Direction.Horizontal:
            scale.x = offset + bounds.size.x * content.localScale.x;
            break;

        case Direction.Vertical:
            scale.y = offset + bounds.size.y * content.localScale.y;
            break;
        }

        target.localScale = scale;
    }
}
