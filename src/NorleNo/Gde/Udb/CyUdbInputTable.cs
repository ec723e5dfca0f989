/*
 * Binds the generic table to a UDB model's inputs. There is no expression column, each row carries
 * the digital-input image, and every change is forwarded to the model's input methods.
 */
using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>The table of the UDB's inputs.</summary>
    public class CyUdbInputTable : CyUdbInOutTable<CyUdbInput>
    {
        public CyUdbInputTable()
            : base("Inputs", ValleRixResource.DigitalInputImage, false)
        {
        }

        /// <summary>
        /// The expression argument is ignored, because input rows have no value column. A new input
        /// is made from the row's name alone.
        /// </summary>
        protected override CyUdbInput CreateItem(CyUdbModel model, string name, string expression)
        {
            return new CyUdbInput(model, name);
        }

        protected override void AddToModel(CyUdbModel model, CyUdbInput item) { model.AddInput(item); }
        protected override void RemoveFromModel(CyUdbModel model, CyUdbInput item) { model.RemoveInput(item); }
        protected override void MoveUp(CyUdbModel model, CyUdbInput item) { model.InputUp(item); }
        protected override void MoveDown(CyUdbModel model, CyUdbInput item) { model.InputDown(item); }
        protected override IEnumerable<CyUdbInput> Items(CyUdbModel model) { return model.Inputs; }
    }
}
