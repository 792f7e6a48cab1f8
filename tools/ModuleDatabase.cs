// Writes Resources/ModuleDatabase.bytes in the layout ModuleDatabase.LoadFromBinaryFile reads.
// Run from the repository root: dotnet run tools/ModuleDatabase.cs
// Module space: x forward, y up, roofs at y 0; an element's position is its top-left, its box is in
// module space. Pool numbers are the positions in Resources/GameElementDatabase.json.
using System.Collections.Generic;
using System.IO;
using System.Linq;

const byte Roof = 0, Coin = 1, Ramp = 2, Rail = 3, Magnet = 4, Cloud = 5, Score2x = 6, Rocket = 7, Shield = 8, Letter = 9, Drone = 10, CloudBridge = 11, Token = 12;
byte[] boxPools = { Roof, Ramp, Rail, CloudBridge };   // these load their bounds: 6 floats

var modules = new List<(string id, float length, List<float[]> elements)>();
List<float[]> Module(string id, float length)
{
    var elements = new List<float[]>();
    modules.Add((id, length, elements));
    return elements;
}
// pool, position, box centre and size in module space, then the bounds local to the position
float[] Box(byte pool, float x, float top, float w, float h) =>
    new[] { pool, x, top, 0, x + w / 2, top - h / 2, 0, w, h, 4, w / 2, -h / 2, 0, w, h, 4 };
float[] Building(float x, float w, float top = 0) => Box(Roof, x, top, w, top + 10);
float[] Item(byte pool, float x, float y) => new[] { pool, x, y, 0, x, y, 0, 0.5f, 0.5f, 0.5f };
IEnumerable<float[]> Coins(float from, float to, float y)
{
    for (float x = from; x <= to; x++) yield return Item(Coin, x, y);
}

var start = Module("Start", 44);
start.Add(Building(0, 44));
start.AddRange(Coins(10, 17, 0.8f));
start.Add(Item(Token, 20, 0.8f));
start.Add(Box(Rail, 24, 0.6f, 10, 0.1f));
start.AddRange(Coins(25, 33, 1.9f));

var gap = Module("Gap", 14);
gap.AddRange(new[] { Building(0, 6), Building(9, 5) });
gap.AddRange(Coins(1, 5, 0.8f).Concat(Coins(10, 13, 0.8f)));

var powerups = Module("Powerups", 36);
powerups.AddRange(new[] { Building(0, 29), Building(32, 4) });
powerups.Add(Item(Magnet, 2, 0.8f));
powerups.AddRange(Coins(4, 8, 2.6f));
powerups.AddRange(new[] { Item(Score2x, 9, 0.8f), Item(Shield, 11, 0.8f), Item(Drone, 13, 0.8f), Item(Rocket, 15, 0.8f), Item(Cloud, 27, 0.8f) });
powerups.AddRange(Coins(17, 21, 1.2f));

var letters = Module("Letters", 24);
letters.Add(Building(0, 24));
letters.AddRange(new[] { 4f, 7, 10, 13 }.Select(x => Item(Letter, x, 0.8f)));

var ramp = Module("Ramp", 20);
ramp.AddRange(new[] { Building(0, 10), Box(Ramp, 6, 2, 4, 2), Building(10, 10, 2) });
ramp.AddRange(Coins(12, 18, 2.8f));

var bridge = Module("CloudBridge", 20);
// Deep walls: a player who sinks through the clouds is stopped by the far wall inside the bridge.
bridge.AddRange(new[] { Box(Roof, 0, 0, 7, 60), Box(CloudBridge, 7, 0, 3, 60), Box(Roof, 10, 0, 10, 60) });

var enemy = Module("Enemy", 16);
enemy.AddRange(new[] { Building(0, 16), Item(Drone, 8, 0.8f) });

var wall = Module("Wall", 20);
wall.AddRange(new[] { Building(0, 10), Building(10, 10, 3) });

var flat = Module("Flat", 20);
flat.Add(Building(0, 20));
flat.AddRange(Coins(4, 15, 0.8f));

var sky = Module("Sky", 20);
sky.AddRange(Enumerable.Range(0, 9).Select(i => Item(Coin, 2 + 2 * i, 0.5f + (i % 3) * 0.5f)));

var tutorial = Module("TutorialJump", 20);
tutorial.AddRange(new[] { Building(0, 8), Building(9.5f, 10.5f) });
tutorial.AddRange(Coins(2, 6, 0.8f).Concat(Coins(12, 16, 0.8f)));

using var writer = new BinaryWriter(File.Create(args.Length > 0 ? args[0] : "Resources/ModuleDatabase.bytes"));
writer.Write((byte)(Token + 1));
for (byte pool = 0; pool <= Token; pool++)
{
    writer.Write(pool);
    writer.Write((byte)(boxPools.Contains(pool) ? 6 : 0));
}
writer.Write((byte)0);                      // no static meshes
writer.Write((short)modules.Count);
foreach (var (id, length, elements) in modules)
{
    writer.Write((byte)0);
    writer.Write(id);
    foreach (float f in new[] { 0, 0, 0, length, 0, 0, length / 2, -5, 0, length, 10, 4 }) writer.Write(f);
    writer.Write((short)elements.Count);
    // Deferred elements spawn in list order, so they are sorted by their left edge.
    foreach (float[] e in elements.OrderBy(e => e[4] - e[7] / 2))
    {
        writer.Write((byte)e[0]);
        foreach (float f in e.Skip(1).Take(3).Concat(new float[] { 0, 0, 0, 1, 1, 1 }).Concat(e.Skip(4))) writer.Write(f);
    }
}
