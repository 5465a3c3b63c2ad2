using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HeroTests : World
{
    static void Log(string what)
    {
        var h = BattleSetup.Hero;
        Console.WriteLine($"{what}: pos={h.transform.position} vel={h.myRigidbody2D.velocity} grounded={h.grounded} attacking={h.attacking} rolling={h.rolling} energy={h.currentEnergy:F1} hp={h.currentHealth} anim={h.myAnimator.currentStateName} errs={Engine.Errors.Count}");
    }

    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Paladin)]
    public void Scratch(GameDataManager.CHARACTERS c)
    {
        BattleSetup.Fight(0, c);
        BattleSetup.Boss.isOnHold = true;
        Log("start");
        Input.Hold(KeyCode.RightArrow); Engine.Run(0.5f); Input.Release(KeyCode.RightArrow); Engine.Step();
        Log("right");
        Press(KeyCode.Space); Engine.Run(0.1f); Log("jump");
        Press(KeyCode.Space); Engine.Run(0.1f); Log("dj");
        Engine.Run(1.5f); Log("landed");
        Input.Hold(KeyCode.DownArrow); Engine.Run(0.3f); Log("crouch");
        Input.Release(KeyCode.DownArrow); Engine.Step();
        Press(KeyCode.J); Log("attack");
        Press(KeyCode.LeftShift); Log("dodge");
        foreach (var e in Engine.Errors.Select(e => e.ToString().Split('\n').Take(3).Aggregate((x, y) => x + " | " + y)).Distinct().Take(3)) Console.WriteLine("   " + e);
    }
}
