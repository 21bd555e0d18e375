using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using NSVLIBConstants.Enums;
using System;

namespace NSVLIBInitialize
{
    public static class Initialize
    {
        /// <summary>
        /// Prepares the active drawing for an application: every NSV layer and registered application
        /// name the library uses is created when missing. Throws when no drawing is open.
        /// </summary>
        public static void INITIALIZE(AppsNames app)
        {
            var doc = Application.DocumentManager.MdiActiveDocument ?? throw new InvalidOperationException(app + ": no active drawing");
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (string name in Enum.GetNames(typeof(NSVLayers)))
                    if (!layers.Has(name)) Add(tr, layers, new LayerTableRecord { Name = name });
                var apps = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                foreach (string name in Enum.GetNames(typeof(NSVRegAppNames)))
                    if (!apps.Has(name)) Add(tr, apps, new RegAppTableRecord { Name = name });
                tr.Commit();
            }
        }

        static void Add(Transaction tr, SymbolTable table, SymbolTableRecord record)
        {
            table.UpgradeOpen();
            table.Add(record);
            tr.AddNewlyCreatedDBObject(record, true);
        }
    }
}
