/*
 * Pulls nearby SuperSkateLetter and PowerupItem elements toward a moving point. FindObjects
 * captures each element in range once, recording its spawn frame ID and its position at capture.
 * Each Suck call first drops any entry whose element now reports a different spawn frame ID, then
 * moves every remaining element along a straight line from that recorded position toward the
 * sucking point. An entry leaves the dictionary only through that spawn ID check.
 */
using System.Collections.Generic;
using UnityEngine;

public class VacuumLogic
{
    private Game game;
    /// <summary>
    /// Scratch list reused across calls, because entries cannot be removed from the dictionary
    /// while it is being enumerated.
    /// </summary>
    private List<GameElementTraits> invalidElements;
    private float range;
    private float rangeSquared;
    /// <summary>
    /// Keyed by element, so FindObjects skips anything already captured and each element is pulled
    /// at most once.
    /// </summary>
    private Dictionary<GameElementTraits, VacuumedObject> vacuumedObjects;

    public VacuumLogic(Game game, float range)
    {
        this.game = game;
        vacuumedObjects = new Dictionary<GameElementTraits, VacuumedObject>();
        Range = range;
        invalidElements = new List<GameElementTraits>();
    }

    public void FindObjects(Vector3 point)
    {
        var list = game.LevelSpawner.GameElementSpawner.SpawnedElements;

        for (int i = 0; i < list.size; i++)
        {
            var element = list[i];

            if (vacuumedObjects.ContainsKey(element))
            {
                continue;
            }
            
            if (element is SuperSkateLetter || element is PowerupItem)
            {
                Vector3 diff = element.transform.position - point;
                // Only x and y count toward the range. Example: range 3 gives rangeSquared 9, and
                // an offset of (2, 2, 5) gives 8, so it is captured.
                diff.z = 0;
                if (diff.sqrMagnitude < rangeSquared)
                {
                    var vacuumed = new VacuumedObject();
                    vacuumed.Trait = element;
                    vacuumed.spawnFrameID = element.SpawnFrameID;
                    vacuumed.position = element.transform.position;
                    vacuumedObjects.Add(element, vacuumed);
                }
            }
        }
    }

    public bool Suck(Vector3 suckingPoint, float speed)
    {
        ValidateCoins();

        foreach (var keyValuePair in vacuumedObjects)
        {
            var element = keyValuePair.Key;
            var vacuumed = keyValuePair.Value;
            // Example: speed 2 at deltaTime 0.1 adds 0.2 per frame, reaching 1 after 5 frames;
            // from then on the element sits on the sucking point and follows it.
            vacuumed.interpolation += Time.deltaTime * speed;
            if (vacuumed.interpolation > 1)
            {
                vacuumed.interpolation = 1;
            }

            element.transform.position = Vector3.Lerp(vacuumed.position, suckingPoint, vacuumed.interpolation);
        }



        return true;
    }

    private void ValidateCoins()
    {
        foreach (var entry in vacuumedObjects)
        {
            // A different ID here means the element was spawned again after capture, so it must no
            // longer be dragged.
            if (entry.Key.SpawnFrameID != entry.Value.spawnFrameID)
            {
                invalidElements.Add(entry.Key);
            }
        }

        for (int i = 0; i < invalidElements.Count; i++)
        {
            var invalidElement = invalidElements[i];
            vacuumedObjects.Remove(invalidElement);
        }

        invalidElements.Clear();
    }

    public float Range
    {
        set
        {
            range = value;
            // Kept in step with range so FindObjects can compare squared distances without a
            // square root.
            rangeSquared = range * range;
        }
        get { return range; }
    }

    private class VacuumedObject
    {
        public GameElementTraits Trait;
        public int spawnFrameID;
        public Vector3 position;
        public float interpolation;
    }
}
