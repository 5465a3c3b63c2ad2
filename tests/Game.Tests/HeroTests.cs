using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Playing the hero and the rules it rests on. The hero's animator plays its controller (host's HeroScene):
/// its states' behaviours and its clips' hitbox, arrow and spell events come from running frames.
/// </summary>
public class HeroTests : World
{
    static void Hold(KeyCode key, float seconds)
    {
        Input.Hold(key);
        Engine.Run(seconds);
        Input.Release(key);
        Engine.Step();
    }

    /// <summary>
    /// The battle of that level with its boss standing by (its patterns and animator stopped): the hero's moves are
    /// the subject, and the boss's hitbox hurts the hero only when the test switches it on.
    /// </summary>
    static void Fight(int level, GameDataManager.CHARACTERS heroKind)
    {
        BattleSetup.Fight(level, heroKind);
        BattleSetup.Boss.enabled = false;
        BattleSetup.Boss.GetComponent<Animator>().enabled = false;
    }

    static bool ActiveInPool(string name)
    {
        return Object.FindObjectOfType<ObjectPooler>().transform.Cast<Transform>().Any(t => t.name == name && t.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Paladin)]
    [InlineData(GameDataManager.CHARACTERS.Archer)]
    [InlineData(GameDataManager.CHARACTERS.Mage)]
    [InlineData(GameDataManager.CHARACTERS.Assassin)]
    public void PlayingTheHero(GameDataManager.CHARACTERS heroKind)
    {
        Fight(1, heroKind);
        PlayerControl hero = BattleSetup.Hero;
        EnemyBase boss = BattleSetup.Boss;
        BattleManager battle = BattleSetup.Manager;

        // Walk under the platform, jump, double jump, land on it.
        float x = hero.transform.position.x;
        Hold(KeyCode.RightArrow, 0.9f);
        Assert.True(hero.transform.position.x > x + 5f && hero.GetFacingRight());
        Press(KeyCode.Space);
        Assert.False(hero.grounded);
        Assert.True(hero.myRigidbody2D.velocity.y > 0f && hero.transform.position.y > 0f);
        Press(KeyCode.Space);
        Assert.Contains("IsDoubleJump", hero.myAnimator.triggerHistory);
        Assert.True(RunUntil(() => hero.grounded && hero.transform.position.y > 3f && hero.myRigidbody2D.velocity.y == 0f, 3f));

        // Crouch (the animator then plays "Crouching") and jump: down through the platform.
        Input.Hold(KeyCode.DownArrow);
        Engine.Run(0.1f);
        Press(KeyCode.Space);
        Input.Release(KeyCode.DownArrow);
        Assert.True(RunUntil(() => hero.grounded && hero.transform.position.y < 0.5f, 3f));

        // The class's dodge costs stamina; the animator's end of it hands control back.
        Press(KeyCode.LeftShift);
        Assert.True(hero.currentEnergy < 95f);
        Assert.True(hero.rolling || hero.shieldDashing || hero.backstepping);
        Engine.Run(0.2f);
        Assert.False(hero.rolling || hero.shieldDashing || hero.backstepping);

        // Crouching refills stamina fast and shows "Stamina+".
        float energy = hero.currentEnergy;
        Input.Hold(KeyCode.DownArrow);
        Engine.Run(0.5f);
        Assert.True(hero.currentEnergy > energy + 8f);
        Assert.True(ActiveInPool("Stamina+"));
        Input.Release(KeyCode.DownArrow);

        // Walk up to the boss and attack: the swing's hitbox (an animation event) hurts it.
        Input.Hold(KeyCode.RightArrow);
        Assert.True(RunUntil(() => boss.transform.position.x - hero.transform.position.x < 2.5f, 5f));
        Input.Release(KeyCode.RightArrow);
        Engine.Step();
        float bossHealth = boss.currentHealth;
        Press(KeyCode.J);
        Assert.Contains(heroKind == GameDataManager.CHARACTERS.Mage ? "MinorMagic" : "IsAttack1", hero.myAnimator.triggerHistory);
        Engine.Run(0.4f);
        Assert.True(boss.currentHealth < bossHealth);
        Assert.False(hero.attacking);

        // Being hit: the boss's hitbox (an animation event) hurts the hero and locks its input until the flinch ends.
        float health = hero.currentHealth;
        boss.EnableAttackColliderObject(0);
        Engine.Run(0.1f);
        Assert.True(hero.currentHealth < health);
        Assert.True(hero.isTakingDamage);
        Engine.Run(0.4f);
        Assert.False(hero.isTakingDamage);

        // Death ends the battle as a defeat.
        Engine.Run(1.2f);
        hero.currentHealth = 1f;
        boss.EnableAttackColliderObject(0);
        Engine.Run(0.1f);
        Assert.True(hero.isDead);
        Assert.True(battle.hasConcluded);
        Assert.True(RunUntil(() => PopUpManager.instance.currentWindow == PopUpManager.POPUP_WINDOWS.Defeat, 10f));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// A double jump is spent on landing: the next plain jump does not play it again by itself.
    /// </summary>
    [Fact]
    public void ADoubleJumpIsNotReplayedOnTheNextJump()
    {
        Fight(1, GameDataManager.CHARACTERS.Paladin);
        PlayerControl hero = BattleSetup.Hero;
        Press(KeyCode.Space);
        Press(KeyCode.Space);
        Assert.True(RunUntil(() => hero.grounded && hero.myRigidbody2D.velocity.y == 0f, 3f));

        Press(KeyCode.Space);
        Assert.False(hero.grounded);
        Assert.True(RunUntil(() => hero.grounded, 3f));
        Assert.Single(hero.myAnimator.triggerHistory, "IsDoubleJump");
    }

    /// <summary>
    /// An airborne mage casts once per jump: a second press in the same jump casts nothing.
    /// </summary>
    [Fact]
    public void AnAirborneMageCastsOncePerJump()
    {
        Fight(1, GameDataManager.CHARACTERS.Mage);
        PlayerControl hero = BattleSetup.Hero;
        Press(KeyCode.Space);
        Press(KeyCode.J);
        Engine.Run(0.4f);
        Press(KeyCode.J);
        Assert.False(hero.grounded);
        Assert.Single(hero.myAnimator.triggerHistory, "MinorMagic");
    }

    [Theory]
    [InlineData(GameDataManager.CHARACTERS.Archer, "arrow")]
    [InlineData(GameDataManager.CHARACTERS.Mage, "fire spell")]
    [InlineData(GameDataManager.CHARACTERS.Mage, "rock shield")]
    [InlineData(GameDataManager.CHARACTERS.Paladin, "shield block")]
    [InlineData(GameDataManager.CHARACTERS.Assassin, "combo")]
    public void ClassSpecials(GameDataManager.CHARACTERS heroKind, string special)
    {
        Fight(1, heroKind);
        PlayerControl hero = BattleSetup.Hero;
        EnemyBase boss = BattleSetup.Boss;
        float bossHealth = boss.currentHealth;
        switch (special)
        {
            case "arrow":
                Press(KeyCode.J);
                Engine.Run(0.1f);
                Assert.True(ActiveInPool("Archer_Arrow"));
                Assert.True(RunUntil(() => boss.currentHealth < bossHealth, 3f));
                break;
            case "fire spell":
                // Held for a second: the medium fire spell, a fireball (cast by the animation event).
                Hold(KeyCode.J, 1f);
                Assert.Contains("CastMagic", hero.myAnimator.triggerHistory);
                Engine.Run(0.2f);
                Assert.True(ActiveInPool("Fireball"));
                Assert.True(RunUntil(() => boss.currentHealth < bossHealth, 3f));
                break;
            case "rock shield":
                // Fire → Water → Earth, then the medium earth spell raises the shield around the hero.
                Press(KeyCode.L);
                Press(KeyCode.L);
                Assert.Equal(PlayerControl.MAGE_ELEMENTS.Earth, hero.currentElement);
                Assert.True(hero.mageInsignias[2].activeSelf && !hero.mageInsignias[0].activeSelf);
                Hold(KeyCode.J, 1f);
                Engine.Run(0.2f);
                RockShield shield = Object.FindObjectsOfType<RockShield>().Single();
                Hold(KeyCode.LeftArrow, 0.3f);
                Assert.InRange(shield.transform.position.x - hero.transform.position.x, -0.5f, 0.5f);
                break;
            case "shield block":
                // Crouching with the shield up halves the boss's hit and shows "Blocked".
                Input.Hold(KeyCode.RightArrow);
                RunUntil(() => boss.transform.position.x - hero.transform.position.x < 2.5f, 5f);
                Input.Release(KeyCode.RightArrow);
                Input.Hold(KeyCode.DownArrow);
                Engine.Run(0.1f);
                float health = hero.currentHealth;
                boss.minDamage = boss.maxDamage = 20f;
                boss.EnableAttackColliderObject(0);
                Engine.Run(0.1f);
                Assert.Equal(10f, health - hero.currentHealth);
                Assert.True(ActiveInPool("Blocked"));
                break;
            case "combo":
                // Three presses chain the three swings while the combo window is open.
                foreach (string swing in new[] { "IsAttack1", "Chain2", "Chain3" })
                {
                    Press(KeyCode.J);
                    Assert.Equal(swing, hero.myAnimator.triggerHistory.Last());
                    Engine.Run(0.4f);
                }
                break;
        }
        Assert.Empty(Engine.Errors);
    }

    /// <summary>The status effects the bosses' hitboxes and projectiles apply (their entry points on PlayerControl).</summary>
    [Theory]
    [InlineData("slow")]
    [InlineData("burn")]
    [InlineData("poison")]
    [InlineData("gold")]
    public void StatusEffects(string effect)
    {
        Fight(4, GameDataManager.CHARACTERS.Paladin);
        PlayerControl hero = BattleSetup.Hero;
        float health = hero.currentHealth;
        float x = hero.transform.position.x;
        switch (effect)
        {
            case "slow":
                hero.SlowPlayer(1f, 50f, Color.blue, true);
                Assert.True(hero.statusEffectParticles[1].isPlaying);
                Hold(KeyCode.RightArrow, 0.5f);
                Assert.InRange(hero.transform.position.x - x, 1.5f, 2.5f);
                Engine.Run(1f);
                Assert.False(hero.isSlowed);
                Assert.False(hero.statusEffectParticles[1].isPlaying);
                break;
            case "burn":
                hero.ApplyBurningEffect(2f, 5f, Color.red);
                Assert.True(hero.statusEffectParticles[0].isPlaying);
                Engine.Run(2.2f);
                Assert.Equal(health - 10f, hero.currentHealth);
                Assert.False(hero.statusEffectParticles[0].isPlaying);
                break;
            case "poison":
                // 5% of max health a second, without the flinch that locks input.
                hero.PoisonPlayer(2f, 5f, Color.green);
                Engine.Run(1.1f);
                Assert.Equal(health - 5f, hero.currentHealth);
                Assert.False(hero.isTakingDamage);
                break;
            case "gold":
                // Frozen in gold: no input, no animation, until it wears off after 5 seconds.
                hero.GoldifyPlayer();
                Assert.True(ActiveInPool("Goldification Effect"));
                Hold(KeyCode.RightArrow, 0.5f);
                Assert.Equal(x, hero.transform.position.x, 1);
                Assert.False(hero.myAnimator.enabled);
                Engine.Run(5f);
                Assert.True(hero.myAnimator.enabled);
                Assert.True(ActiveInPool("Goldification Shatter"));
                break;
        }
        Assert.Empty(Engine.Errors);
    }

    static void Touch(PointerListener button, bool down)
    {
        var data = new PointerEventData(EventSystem.current);
        if (down)
            button.OnPointerDown(data);
        else
            button.OnPointerUp(data);
    }

    [Fact]
    public void TouchControlsDropThroughMoveAndAttack()
    {
        Fight(1, GameDataManager.CHARACTERS.Archer);
        PlayerControl hero = BattleSetup.Hero;
        // Up on the platform (keyboard), then the on-screen buttons, as a mobile build shows them.
        Hold(KeyCode.RightArrow, 0.9f);
        Press(KeyCode.Space);
        Assert.True(RunUntil(() => hero.grounded && hero.transform.position.y > 3f && hero.myRigidbody2D.velocity.y == 0f, 3f));
        var touch = hero.gameObject.scene.GetRootGameObjects().Select(o => o.GetComponent<MobileControllerHandler>()).Single(h => h != null);
        touch.gameObject.SetActive(true);

        // Crouch + jump drops through the platform to the floor.
        Touch(touch.pl_crouch, true);
        Engine.Run(0.1f);
        Touch(touch.pl_jump, true);
        Engine.Step();
        Touch(touch.pl_jump, false);
        Touch(touch.pl_crouch, false);
        Assert.True(RunUntil(() => hero.grounded && hero.transform.position.y < 0.5f, 3f));

        // Holding "right" walks on.
        float x = hero.transform.position.x;
        Touch(touch.pl_moveRight, true);
        Engine.Run(0.3f);
        Touch(touch.pl_moveRight, false);
        Assert.True(hero.transform.position.x > x + 1f);

        // "Attack 1" swings.
        Touch(touch.pl_attack1, true);
        Engine.Step();
        Touch(touch.pl_attack1, false);
        Assert.Contains("IsAttack1", hero.myAnimator.triggerHistory);
        Assert.Empty(Engine.Errors);
    }
}
