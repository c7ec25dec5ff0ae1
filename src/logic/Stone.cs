/*
 * Stone is shadowless equipment that erases itself once outside the camera and otherwise runs only
 * the base update.
 */
using UnityEngine;

namespace logic
{
public class Stone : Equipment
{
	public Stone()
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
