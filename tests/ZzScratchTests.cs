// scratch exploration (temporary)
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ZzScratchTests
{
	readonly ITestOutputHelper o;
	public ZzScratchTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore()
	{
		TestGame.StartLevel();
		o.WriteLine("state " + LevelManager.Instance.state);
		for (int i = 0; i < 6; i++)
		{
			List<IAtlasItem> l = new List<IAtlasItem>(); WorldAtlas.Instance.GetByETYPE(ETYPE.EDIBLE_ITEM, ref l); foreach (EdibleItem item in l)
			{
				o.WriteLine(i + " " + item.name + " " + item.transform.position + " catch " + item.isCatchable + " drop " + item.isDropping);
			}
			Engine.Run(0.5f);
		}
		TestGame.Press(KeyCode.Escape);
		Engine.Run(0.3f);
		o.WriteLine("pause " + GameManager.Instance.isPauseActive + " " + Debug.errorCount);
	}
}
