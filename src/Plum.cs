/*
 * Eating plays the base effects, curses a cursable eater on behalf of source, then destroys the
 * plum.
 */
using UnityEngine;

public class Plum : Edible
{
	[Header("Plum")]
	public Curse curse;

	public override void OnEaten(Entity entity)
	{
		base.OnEaten(entity);
		if (entity.canBeCursed)
		{
			entity.OnCurseApplied(curse, source);
		}
		else
		{
			entity.ChangeExpression(Expression.Smiling, 0.75f);
		}
		Destroy(gameObject);
	}
}
