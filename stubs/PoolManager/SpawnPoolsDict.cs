// Stand-in for the PoolManager library's pool registry: spawn pools by name.
using System.Collections.Generic;

public class SpawnPoolsDict : Dictionary<string, object>
{
}
