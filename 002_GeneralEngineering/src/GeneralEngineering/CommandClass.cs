/*
 * Defines two AutoCAD commands. NLOM initializes a shared library, then chains objects whose
 * constructors do the work: a block selection inside a zone, a per-name count of the selected
 * block references, and ExportResult, which receives those counts. Each step reads a property of
 * the one before. NCV opens a unit converter window. Both commands stop silently when library
 * initialization throws.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace GeneralEngineering
{
    public class CommandClass
    {
        [CommandMethod("NLOM")]
        public void Main()
        {
            try
            {
                NSVLIBInitialize.Initialize.INITIALIZE(NSVLIBConstants.Enums.AppsNames.NSVAUTO);
            }
            catch
            {
                // A failed initialization ends the command with no message.
                return;
            }
            try
            {
                Document acDoc = Application.DocumentManager.MdiActiveDocument;

                bool unUsedLayerStatus = false;
                LockOrUnlockLayers lockOrUnlockLayers = new LockOrUnlockLayers(acDoc, unUsedLayerStatus);
                //Get The selection of blocks in a boundary
                SelectBlockobjId objSelectBlkObjIdsInZone = new SelectBlockobjId(acDoc);
                // The selection object reports an empty or abandoned pick through isNull. A null
                // id collection gets an alert, while an empty one ends quietly.
                if (objSelectBlkObjIdsInZone.isNull)
                {
                    return;
                }
                ObjectIdCollection blkObjectIds = objSelectBlkObjIdsInZone.BlkobjectIds;
                if (blkObjectIds == null)
                {
                    Application.ShowAlertDialog("No Block Found in selected area");
                    return;
                }
                if (blkObjectIds.Count == 0)
                {
                    return;
                }
                //Count each block and return BlockNameWithCountStr
                CountBlocks countBlocks = new CountBlocks(acDoc, blkObjectIds);
                // Keys are block names and values are their counts as decimal strings.
                Dictionary<string, string> blkNameWithCountStr = countBlocks.BlkNameWithCountStr;
                //Export List of materials to Autocad window
                ExportResult exportResult = new ExportResult(acDoc, blkNameWithCountStr);
            }
            catch (System.Exception)
            {
                // Any exception from selecting, counting or exporting lands here and shows one
                // generic alert.
                Application.ShowAlertDialog("Operation Failed");
                return;
            }
        }


        [CommandMethod("NCV")]
        public void NSVUnitConvertor()
        {
            try
            {
                NSVLIBInitialize.Initialize.INITIALIZE(NSVLIBConstants.Enums.AppsNames.NSVAUTO);
            }
            catch
            {
                return;
            }
            UnitConvertor unitConvertor = new UnitConvertor();
            // Show opens the form modelessly, so the command returns while the window stays open.
            unitConvertor.Show();
        }
    }
}
