using UnityEngine;
using System.Collections;

[System.Serializable]
public class lightMapBits{

    //bits for consumining lightvolumes at runtime
    //bit array from lightmap x-y size
    BitArray data;

    int _X;
    int _Y;

    //you have to initialize this
    public lightMapBits() {
        Debug.Log("specify bounds please");
    }

    //call this constructor
    public lightMapBits(int x, int y) {
        init(x, y);
    }

    //internal initializer
    void init(int x, int y) {
        // x * y is widened to long, so large sizes are compared without overflow.
        if(((long)x * y) > 4000000000) {
            Debug.Log("WARNING nearing or passing size limit");
        }

        data = new BitArray(x*y);
        _X = x;
        _Y = y;
    }

    /// <summary>
    /// Row-major by x: index is x * _Y + y, so for _Y = 4, (2, 3) maps to bit 11. Calling this
    /// after the parameterless constructor leaves data null.
    /// </summary>
    public bool getBit(int x, int y) {

        //this is pretty much pixel order array look up
        return data[(x * _Y) + y];
    }

    public void setBit(int x, int y, bool b) {

        //this is pretty much pixel order array write operation
        data[(x*_Y) + y] = b;
    }
}
