/*
 * A trigger whose model turns by 90 degrees per second on the first angle component during every
 * update; both constructors pass straight to the base.
 */
using System;

namespace Dungeons
{
	public class CKey : Engine.Games.Action.CTrigger
	{
		public CKey(Engine.Games.Action.CTriggerParams param, int uniqueId, Engine.Games.CArena arena, Random randGen) : base(param, uniqueId, arena, randGen)
		{
		}

		public CKey(Engine.Games.Action.CTriggerParams param, int uniqueId, Engine.TMatrix world) : base(param, uniqueId, world)
		{
		}

		protected override void Update(Engine.TTime elapsed)
		{
			RotateModel(new Engine.TAngle3(90.0f * elapsed.FloatSeconds, 0,0));
		}
	}
}
