/*
 * Drives the mod through one play session in the game's order and prints what each step leaves
 * behind. StandInWorld builds the world and stands in for the game's calls, and the plug-in reacts
 * from the manager object it was loaded on. The printouts read the shared scene, Jotunn's item
 * list, Harmony's patch list, the local player's messages and the text viewer. The manager
 * survives the world's Dispose, so it is destroyed on its own near the end, before the world is
 * left.
 */
using System;
using System.Linq;
using HarmonyLib;
using HexRunicArts;
using HexRunicArts.Example;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The host's part, played in the game's order: BepInEx loads the mod, a world starts, the player
// finds the rune stone, wins the heart, unlocks Splintering and uses it; then the mod is unloaded.
Console.WriteLine("== BepInEx loads the plug-in");
// LoadPlugin marks the manager to be kept when a scene loads, so it outlives world.Dispose below
// and has to be destroyed explicitly.
GameObject manager = StandInWorld.LoadPlugin();
foreach (var entry in manager.GetComponent<Plugin>().Config.Entries)
{
    Console.WriteLine($"setting [{entry.Section}] {entry.Key} = {entry.BoxedValue}");
}
foreach (var item in ItemManager.Instance.Items)
{
    Console.WriteLine($"item {item.ItemPrefab.name}: {item.ItemDrop.m_itemData.m_shared.m_name} = {Localization.instance.Localize(item.ItemDrop.m_itemData.m_shared.m_name)}");
}
Console.WriteLine($"patched methods: {string.Join(", ", Harmony.GetAllPatchedMethods().Select(m => $"{m.DeclaringType.Name}.{m.Name}"))}");

Console.WriteLine("\n== A world starts (ZNetScene.Awake, ZoneSystem.Load), the temple at (200, 0, -100)");
var temple = new Vector3(200f, 0f, -100f);
var world = new StandInWorld(temple);
Console.WriteLine($"Eikthyr drops: {string.Join(", ", world.Eikthyr.GetComponent<CharacterDrop>().m_drops.Select(d => $"{d.m_prefab.name} x{d.m_amountMin} at {d.m_chance:P0}"))}");

Console.WriteLine("\n== The ground near the temple is generated");
world.GenerateHeightmap(new Vector3(192f, 0f, -64f));
RuneStone stone = world.LoadRuneStone(temple);
ZDO proxy = stone.GetComponentInParent<ZNetView>().GetZDO();
Console.WriteLine($"rune stone proxy at {proxy.GetPosition()}, tag '{proxy.GetString("HexRunicArts_RuneStoneId", "")}'");

Console.WriteLine("\n== A new character spawns and the Valkyrie sets it down");
Player player = world.SpawnPlayer(temple, newCharacter: true);
// Takes the first RectTransform found under the front canvas, inactive ones included, as the quest
// panel.
GameObject panel = GUIManager.CustomGUIFront.GetComponentsInChildren<RectTransform>(true)[0].gameObject;
// Reads the third Text under the panel, inactive ones included, with its line breaks flattened to
// " | " so each state prints on one line; a hidden panel prints only "hidden".
void ShowPanel() => Console.WriteLine(panel.activeSelf ? $"quest panel: {panel.GetComponentsInChildren<Text>(true)[2].text.Replace("\n", " | ")}" : "quest panel: hidden");
ShowPanel();

Console.WriteLine("\n== The hotkey before the rune is known");
// Holds LeftShift, presses F and asks the local player for input, then clears both keys, so each
// press lasts for this one call.
StandInWorld.PressSplinterHotkey();
Console.WriteLine($"message: {player.m_messages.Last()}");

Console.WriteLine("\n== The player reads the rune stone");
// The stone is read twice in a row, so the text of a first and of a repeated reading are both
// printed.
stone.Interact(player, false);
Console.WriteLine($"{TextViewer.instance.m_topic}: {TextViewer.instance.m_text}");
ShowPanel();
stone.Interact(player, false);
Console.WriteLine($"{TextViewer.instance.m_topic}: {TextViewer.instance.m_text}");

Console.WriteLine("\n== Eikthyr falls; the player takes the heart back to the stone");
world.DefeatEikthyr();
ShowPanel();
stone.Interact(player, false);
Console.WriteLine($"{TextViewer.instance.m_topic}: {TextViewer.instance.m_text}");
// Counts the hearts still carried after the stone was read with a heart in the inventory.
Console.WriteLine($"hearts left: {player.GetInventory().CountItems("$item_hexrunicarts_eikthyrheart")}");
ShowPanel();
stone.Interact(player, false);
Console.WriteLine($"{TextViewer.instance.m_topic}: {TextViewer.instance.m_text}");

Console.WriteLine("\n== Splintering: two logs, a log of better wood, a stump and a rock in reach, a log far off");
// Distances below are from this spot: the logs lie about 3, 4.47, 5 and 30 units away, and the
// stump and rock lie about 3.61 units away.
player.transform.position = new Vector3(0f, StandInWorld.Ground, 0f);
world.AddLog(new Vector3(3f, StandInWorld.Ground, 0f));
world.AddLog(new Vector3(-4f, StandInWorld.Ground, 2f));
// A minimum tool tier of 3 is above the tier-2 axe given to the player below.
world.AddLog(new Vector3(0f, StandInWorld.Ground, 5f), minToolTier: 3);
world.AddLog(new Vector3(30f, StandInWorld.Ground, 0f));
world.AddDestructible("BeechStub", new Vector3(2f, StandInWorld.Ground, -3f));
world.AddDestructible("rock1", new Vector3(-2f, StandInWorld.Ground, -3f));
// FindObjectsByType returns only active objects, so the inactive prefabs that StandInWorld made
// (wood, half log, lightning) are not counted, only spawned copies.
void Report() => Console.WriteLine(
    $"message: {player.m_messages.Last()} | wood dropped: {Object.FindObjectsByType<ItemDrop>(FindObjectsSortMode.None).Length}" +
    $" | logs: {Object.FindObjectsByType<TreeLog>(FindObjectsSortMode.None).Length}" +
    $" | destructibles: {string.Join(", ", Object.FindObjectsByType<Destructible>(FindObjectsSortMode.None).Select(d => d.name))}" +
    $" | woodcutting +{(player.m_skills.m_raised.TryGetValue(Skills.SkillType.WoodCutting, out float raised) ? raised : 0f)}" +
    $" | lightning: {string.Join(", ", Object.FindObjectsByType<Aoe>(FindObjectsSortMode.None).Select(a => $"aoe {(a.enabled ? "on" : "off")}, trigger {(a.GetComponent<Collider>().enabled ? "on" : "off")}"))}");
// Pressed before any axe is put in the right hand.
StandInWorld.PressSplinterHotkey();
Console.WriteLine($"without an axe: {player.m_messages.Last()}");
player.m_rightItem = StandInWorld.Axe(toolTier: 2);
StandInWorld.PressSplinterHotkey();
Report();
// At (0, 30, -60) the nearest log, at (3, 30, 0), is about 60.07 units away.
player.transform.position = new Vector3(0f, StandInWorld.Ground, -60f);
StandInWorld.PressSplinterHotkey();
Console.WriteLine($"far from any log: {player.m_messages.Last()}");

Console.WriteLine("\n== Ordinary chopping of the far log");
// Picks the log placed at x = 30.
TreeLog farLog = Object.FindObjectsByType<TreeLog>(FindObjectsSortMode.None).First(l => l.transform.position.x > 20f);
// A plain hit of 100 chop with tool tier 2, with no hotkey held.
farLog.Damage(new HitData { m_damage = { m_chop = 100f }, m_toolTier = 2 });
// Clones keep their prefab's name in this scene, so spawned half logs are found by the name
// beech_log_half.
Console.WriteLine($"half logs spawned: {Object.FindObjectsByType<TreeLog>(FindObjectsSortMode.None).Count(l => l.name == "beech_log_half")}");

Console.WriteLine("\n== BepInEx unloads the mod, then the player leaves");
// Destroying the manager runs OnDestroy on its components, the Plugin among them.
Object.Destroy(manager);
// Counts the methods that still have a patch owner after the plug-in is gone.
Console.WriteLine($"methods still patched: {Harmony.GetAllPatchedMethods().Count(m => Harmony.GetPatchInfo(m).Owners.Count > 0)}");
Console.WriteLine($"quest panel left: {GUIManager.CustomGUIFront.GetComponentsInChildren<RectTransform>(true).Length}");
// Destroys every remaining root object; the manager, which is kept across loads, was already
// destroyed above.
world.Dispose();
