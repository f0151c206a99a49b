// Stand-in for EasyTouch Controls (global namespace): ETCAxis (a joystick axis; speed is stored only).
using System;

[Serializable]
public class ETCAxis {
    public float speed;
}
