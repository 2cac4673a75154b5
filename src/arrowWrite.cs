using UnityEngine;

class Projectile {
    public float               Range;
    public int                 YLevel;
    public int                 ArrowIndex;
    public int                 Damage;
    public int                 Push;
    public int                 Team;
    public string              OwnerId;
    public string              X;
    public string              Z;
    public string              Speed;
    public string              PosY;
    public Projectile(string ownerId, float _x, float _z, float _py, int _y, float range, int damage, float speed, int push, int arrowIndex, int team) {
        // Each float is sent as text cut to at most six characters, so 12.345678 becomes "12.345"
        // and a shorter value such as 3.5 stays whole.
        OwnerId = ownerId;  X = _x.ToString().Substring(0,_x.ToString().Length>6?6:_x.ToString().Length);
        YLevel = _y;       Z = _z.ToString().Substring(0,_z.ToString().Length>6?6:_z.ToString().Length);
        PosY = _py.ToString().Substring(0,_py.ToString().Length>6?6:_py.ToString().Length);
        ArrowIndex = arrowIndex; Damage = damage;   Range = range;
        Speed = speed.ToString().Substring(0,speed.ToString().Length>6?6:speed.ToString().Length);
        Push = push;
        Team = team;
    }
}

class playerAt {
    public int HeroId;
    public int Team;
    public string Name;
    public playerAt(string name, int heroId, int team) {
        Name = name;
        HeroId = heroId;
        Team = team;
    }
}

/// <summary>
/// Position record. X and Z are kept as the text they arrive in, and the rotation is in whole
/// degrees.
/// </summary>
class playerAtXyz {
    public int Rotation;
    public string X;
    public string Z;
    public playerAtXyz(string _x, string _z, int rot) {
        X = _x;
        Z = _z;
        Rotation = rot;
    }
}
