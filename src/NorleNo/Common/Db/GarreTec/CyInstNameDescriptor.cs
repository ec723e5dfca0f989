/*
 * Exposes the instance's canonical name as the "Name" property. Edits are applied as an undoable
 * rename, and ValidateValue rejects any name IsAssignableName reports as an error, passing back
 * its message.
 */
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using System.ComponentModel;

namespace NorleNo.Common.Db.GarreTec
{
    class CyInstNameDescriptor : CyInstDescriptor
    {
        public CyInstNameDescriptor(CyInst inst) :
            base(inst, "Name", inst.CanonicalName, "Component Name", null, "Name")
        {
        }
        public override object GetValue(object component)
        {
            return Inst.CanonicalName;
        }
        public override void SetValue(object component, object value)
        {
            GarreTecName assignedName;
            // IsAssignableName converts the text into a name object whose canonical form is the
            // name actually stored.
            Inst.IsAssignableName(value as string, out assignedName);
            // The rename runs between StartingUndoableModify and FinishedUndoableModify inside the
            // scope from CreateUndoSessionScope, which the using block disposes even if the rename
            // throws.
            using (Inst.Shape.EditorSupporter.CreateUndoSessionScope())
            {
                Inst.Shape.EditorSupporter.StartingUndoableModify(Inst.Shape);
                Inst.SetUserGivenName(assignedName.CanonicalName);
                Inst.Shape.EditorSupporter.FinishedUndoableModify();
            }
            SetBaseValue(component, value);
        }
        public override bool ValidateValue(PropertyDescriptor pd, object value, out string msg)
        {
            GarreTecName unused;
            CyErr err = Inst.IsAssignableName((string)value, out unused);
            if (err.IsNotOK)
            {
                msg = err.Message;
                return false;
            }
            msg = null;
            return true;
        }

    }
}
