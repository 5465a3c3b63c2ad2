/*
 * Editor-created asset storing an enemy's name and, for each of three difficulty tiers, health,
 * damage and range integers alongside type and special text fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "UI/EnemyStats")]
public class EnemyStatsUI : ScriptableObject
{
    public string enemyName;

    [Space(20)]
    [Header("Normal Difficulty Stats:")]
    public int normalHealth;
    public int normalDamage;
    public int normalRange;
    public string normalType;
    public string normalSpecial;

    [Space(20)]
    [Header("Heroic Difficulty Stats:")]
    public int heroicHealth;
    public int heroicDamage;
    public int heroicRange;
    public string heroicType;
    public string heroicSpecial;

    [Space(20)]
    [Header("Nightmare Difficulty Stats:")]
    public int nightmareHealth;
    public int nightmareDamage;
    public int nightmareRange;
    public string nightmareType;
    public string nightmareSpecial;
}
