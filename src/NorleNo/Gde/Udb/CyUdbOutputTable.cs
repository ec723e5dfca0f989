/*
 * Specializes the generic input/output table for the UDB's outputs: the base gets the title
 * "Outputs", the digital output image and a true flag. Each hook forwards to the matching output
 * operation of the model: create, add, remove, move up, move down and list.
 */
using System.Collections.Generic;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    /// <summary>The table of the UDB's outputs and the expressions that drive them.</summary>
    public class CyUdbOutputTable : CyUdbInOutTable<CyUdbOutput>
    {
        public CyUdbOutputTable()
            : base("Outputs", ValleRixResource.DigitalOutputImage, true)
        {
        }

        protected override CyUdbOutput CreateItem(CyUdbModel model, string name, string expression)
        {
            return new CyUdbOutput(model, name, expression);
        }

        protected override void AddToModel(CyUdbModel model, CyUdbOutput item) { model.AddOutput(item); }
        protected override void RemoveFromModel(CyUdbModel model, CyUdbOutput item) { model.RemoveOutput(item); }
        protected override void MoveUp(CyUdbModel model, CyUdbOutput item) { model.OutputUp(item); }
        protected override void MoveDown(CyUdbModel model, CyUdbOutput item) { model.OutputDown(item); }
        /// <summary>
        /// The table lists whatever model.Outputs yields, so its rows follow the model's order
        /// after OutputUp and OutputDown.
        /// </summary>
        protected override IEnumerable<CyUdbOutput> Items(CyUdbModel model) { return model.Outputs; }
    }
}
