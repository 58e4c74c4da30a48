/*
 * Contract for objects that take an integer amount of damage through one call.
 */
using UnityEngine;

public interface IDamageable
{
    void ReceiveDamage(int damage);
}
