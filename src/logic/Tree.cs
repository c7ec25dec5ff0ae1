/*
 * Tree is shadowless equipment; each update it erases itself when out of camera, else it defers to
 * the base update.
 */
using UnityEngine;

namespace logic
{
public class Tree : Equipment
{
	public Tree()
        : base()
	{
	}
	public override void reset(Platform platform, phys.BodyId id, Floor floor, string name, UnitPos pos, string option)
	{
		base.reset(platform, id, floor, name, pos, string.Empty);
		Shadow = false;
	}
	public override void update(uint seq)
	{
		if (eraseWhenOutOfCamera()) return;

		base.update(seq);
	}
}
}
