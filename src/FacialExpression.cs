/*
 * Pairs an expression with the sprite that ChangeExpression shows for it.
 */
using UnityEngine;

[System.Serializable]
public class FacialExpression
{
    public Expression expression;
    public Sprite sprite;
}
