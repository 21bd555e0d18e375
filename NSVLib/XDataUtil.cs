using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Linq;

namespace NSVLibUtils
{
    /// <summary>Keeps key and value strings in an entity's extended data under a registered application name.</summary>
    public static class XDataUtil
    {
        /// <summary>Replaces the entity's extended data of the application with the pairs, registering the application when missing.</summary>
        public static void SetXdata(Transaction tr, Entity entity, string appName, Dictionary<string, string> data)
        {
            var apps = (RegAppTable)tr.GetObject(entity.Database.RegAppTableId, OpenMode.ForRead);
            if (!apps.Has(appName))
            {
                apps.UpgradeOpen();
                var app = new RegAppTableRecord { Name = appName };
                apps.Add(app);
                tr.AddNewlyCreatedDBObject(app, true);
            }
            var values = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
            foreach (var pair in data)
            {
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, pair.Key));
                values.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, pair.Value));
            }
            entity.UpgradeOpen();
            entity.XData = values;
        }

        /// <summary>The value stored under the key in the object's extended data of the application, or null.</summary>
        public static string ReadXData(Transaction tr, ObjectId id, string appName, string key)
        {
            ResultBuffer xdata = tr.GetObject(id, OpenMode.ForRead).GetXDataForApplication(appName);
            if (xdata == null) return null;
            var strings = xdata.AsArray().Skip(1).Select(v => v.Value as string).ToList();
            for (int i = 0; i + 1 < strings.Count; i += 2)
                if (strings[i] == key) return strings[i + 1];
            return null;
        }
    }
}
