using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using NSVLIBConstants.Enums;
using System.Collections.Generic;

namespace NSVLibUtils
{
    /// <summary>Switches layers of the active drawing and puts them back as they were.</summary>
    public class LayerUtils
    {
        private readonly Dictionary<ObjectId, bool> _saved = new Dictionary<ObjectId, bool>();

        /// <summary>Turns off every layer but the wall layer, remembering each layer's state.</summary>
        public void OffAllLayersExceptWall()
        {
            ForEachLayer((layer, tr) =>
            {
                if (!_saved.ContainsKey(layer.ObjectId)) _saved[layer.ObjectId] = layer.IsOff;
                if (layer.Name == NSVLayers.NSVWall.ToString()) return;
                tr.GetObject(layer.ObjectId, OpenMode.ForWrite);
                layer.IsOff = true;
            });
        }

        /// <summary>Gives every layer switched by this instance its remembered state back.</summary>
        public void ResetToDefault()
        {
            ForEachLayer((layer, tr) =>
            {
                if (!_saved.TryGetValue(layer.ObjectId, out bool off)) return;
                tr.GetObject(layer.ObjectId, OpenMode.ForWrite);
                layer.IsOff = off;
            });
            _saved.Clear();
        }

        /// <summary>Sets the lineweight of the named layer; a missing layer is left alone.</summary>
        public static void ChangeLineWeight(string layerName, LineWeight lineWeight)
        {
            ForEachLayer((layer, tr) =>
            {
                if (layer.Name != layerName) return;
                tr.GetObject(layer.ObjectId, OpenMode.ForWrite);
                layer.LineWeight = lineWeight;
            });
        }

        static void ForEachLayer(System.Action<LayerTableRecord, Transaction> action)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))
                    action((LayerTableRecord)tr.GetObject(id, OpenMode.ForRead), tr);
                tr.Commit();
            }
        }
    }
}
