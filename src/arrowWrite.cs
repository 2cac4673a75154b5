/*
 * Plain data holders for a projectile and for a player's identity and placement. Projectile stores
 * an arrow's owner, position, rotation, speed, range, damage, push, index and team, with every
 * float except range kept as trimmed text. playerAt pairs a name with a hero id and team, and
 * playerAtXyz keeps position text next to an integer rotation.
 */
using UnityEngine;

class Projectile {
    /// <summary>
    /// Range stays a float, unlike the other float inputs, which are stored as text.
    /// </summary>
    public float               r;
    public int                 y;
    public int                 i;
    public int                 d;
    public int                 p;
    public int                 t;
    public string              o;
    public string              x;
    public string              z;
    public string              s;
    public string              py;
    /// <summary>
    /// Parameter order is x, z, py, then the integer _y, which lands in field y.
    /// </summary>
    public Projectile(string ownerId, float _x, float _z, float _py, int _y, float range, int damage, float speed, int push, int arrowIndex, int team) {
        // Each float is sent as plain decimal text (never in exponent form) cut to at most six
        // characters, so 12.345678 becomes "12.345" and a shorter value such as 3.5 stays whole.
        o = ownerId;  x = _x.ToString("0.######").Substring(0,_x.ToString("0.######").Length>6?6:_x.ToString("0.######").Length);
        y = _y;       z = _z.ToString("0.######").Substring(0,_z.ToString("0.######").Length>6?6:_z.ToString("0.######").Length);
        py = _py.ToString("0.######").Substring(0,_py.ToString("0.######").Length>6?6:_py.ToString("0.######").Length);
        i = arrowIndex; d = damage;   r = range;
        s = speed.ToString("0.######").Substring(0,speed.ToString("0.######").Length>6?6:speed.ToString("0.######").Length);
        p = push;
        t = team;
    }
}

class playerAt {
    public int h;
    public int t;
    public string n;
    public playerAt(string name, int heroId, int team) {
        n = name;
        h = heroId;
        t = team;
    }
}

class playerAtXyz {
    public int y;
    public string x;
    public string z;
    /// <summary>
    /// Position strings are stored as passed, without the trimming Projectile applies.
    /// </summary>
    public playerAtXyz(string _x, string _z, int rot) {
        x = _x;
        z = _z;
        y = rot;
    }
}
