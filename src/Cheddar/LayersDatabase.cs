/*
 * Keeps a table of 31 named layer bits and two setup flags in a ScriptableObject asset. Nothing in
 * this class reads or changes them, so they only hold whatever the asset stores.
 */
using System;
using UnityEngine;

namespace Cheddar
{

    public class LayersDatabase : ScriptableObject
    {

        /// <summary>
        /// Unity serializes the public fields of a ScriptableObject, so this flag and the one below
        /// are saved with the asset once changed.
        /// </summary>
        public bool initialized = false;

        public bool displayInitWindow = true;

        [Serializable]
        public class Layer
        {
            /// <summary>
            /// Holds a mask with a single bit set. In the default table, LayerN has the value 1
            /// &lt;&lt; (N - 1); for example, Layer5 is 16, which is 1 &lt;&lt; 4.
            /// </summary>
            public int layervalue;
            public string layername;
        }

        /// <summary>
        /// The defaults cover bits 0 through 30, one bit per entry. Because no two entries overlap,
        /// any set of them can be joined with a bitwise OR; for example, Layer1 | Layer3 is 1 | 4 =
        /// 5.
        /// </summary>
        public Layer[] MaskLayers = new Layer[]
        {  new Layer(){ layervalue = 1,          layername = "Layer1"},
        new Layer(){ layervalue = 2,          layername = "Layer2"},
        new Layer(){ layervalue = 4,          layername = "Layer3"},
        new Layer(){ layervalue = 8,          layername = "Layer4"},
        new Layer(){ layervalue = 16,         layername = "Layer5"},
        new Layer(){ layervalue = 32,         layername = "Layer6"},
        new Layer(){ layervalue = 64,         layername = "Layer7"},
        new Layer(){ layervalue = 128,        layername = "Layer8"},
        new Layer(){ layervalue = 256,        layername = "Layer9"},
        new Layer(){ layervalue = 512,        layername = "Layer10"},
        new Layer(){ layervalue = 1024,       layername = "Layer11"},
        new Layer(){ layervalue = 2048,       layername = "Layer12"},
        new Layer(){ layervalue = 4096,       layername = "Layer13"},
        new Layer(){ layervalue = 8192,       layername = "Layer14"},
        new Layer(){ layervalue = 16384,      layername = "Layer15"},
        new Layer(){ layervalue = 32768,      layername = "Layer16"},
        new Layer(){ layervalue = 65536,      layername = "Layer17"},
        new Layer(){ layervalue = 131072,     layername = "Layer18"},
        new Layer(){ layervalue = 262144,     layername = "Layer19"},
        new Layer(){ layervalue = 524288,     layername = "Layer20"},
        new Layer(){ layervalue = 1048576,    layername = "Layer21"},
        new Layer(){ layervalue = 2097152,    layername = "Layer22"},
        new Layer(){ layervalue = 4194304,    layername = "Layer23"},
        new Layer(){ layervalue = 8388608,    layername = "Layer24"},
        new Layer(){ layervalue = 16777216,   layername = "Layer25"},
        new Layer(){ layervalue = 33554432,   layername = "Layer26"},
        new Layer(){ layervalue = 67108864,   layername = "Layer27"},
        new Layer(){ layervalue = 134217728,  layername = "Layer28"},
        new Layer(){ layervalue = 268435456,  layername = "Layer29"},
        new Layer(){ layervalue = 536870912,  layername = "Layer30"},
        new Layer(){ layervalue = 1073741824, layername = "Layer31"},
        };
    }
	
}
