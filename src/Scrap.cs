/*
 * A breakable obstacle that damages whatever hits it and steps through damage sprites when hit,
 * reshaping its polygon collider to each new sprite and vanishing once the damage reaches the last
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scrap : MonoBehaviour, IDamageable
{
    public int damage = 1;
    public Sprite[] spriteArray;
    SpriteRenderer spriteRenderer;
    PolygonCollider2D polyCol;

    private int currentIndex = 0;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        polyCol = GetComponent<PolygonCollider2D>();
    }

    public void ReceiveDamage(int damage) {
        currentIndex += damage;
        // With four sprites, hits of 1 show sprites 1 and 2; the third hit reaches index 3 and
        // destroys the object.
        if (currentIndex >= spriteArray.Length - 1) {
            Destroy(gameObject);
        } else {
            spriteRenderer.sprite = spriteArray[currentIndex];
            RefreshPolygonCollider2DShape();
        }
    }

    void OnCollisionEnter2D(Collision2D other) {
        if (other.gameObject.TryGetComponent(out IDamageable damagable)) {
            damagable.ReceiveDamage(damage);
        }
    }

    void RefreshPolygonCollider2DShape()
    {
        Sprite sprite = spriteRenderer.sprite;
 
        // Old paths are emptied before the count changes, then each physics shape of the new
        // sprite becomes one path.
        for (int i = 0; i < polyCol.pathCount; i++) {
            polyCol.SetPath(i, new Vector2[0]);
        }
 
        polyCol.pathCount = sprite.GetPhysicsShapeCount();
        List<Vector2> path = new List<Vector2>();
 
        for (int i = 0; i < polyCol.pathCount; i++)
        {
            path.Clear();
            sprite.GetPhysicsShape(i, path);
            polyCol.SetPath(i, path.ToArray());
        }
    }
}
