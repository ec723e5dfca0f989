/*
 * Two contracts for a simulated-annealing solution. One prices a move with Cost(move) before
 * ApplyMove; the stateful one applies a move through TryMove, then Accept or Reject, and holds its
 * CySimAnnealer. CyVisitResponse's Continue or Halt tells a visit whether to go on.
 */
namespace NorleNo.Common.Base
{
    public enum CyVisitResponse
    {
        Continue,
        Halt
    }

    public interface ICySimAnnealSoln<MoveType>
    {        
        MoveType GenerateRandomMove(double fracBudgetConsumed, double temperature);
        void TemperatureChanged();
        double Cost();
        double Cost(MoveType move);
        void ApplyMove(MoveType move);
    }


    public interface ICySimAnnealStatefulSoln<MoveType>
    {        
        MoveType GenerateRandomMove(double fracBudgetConsumed, double temperature);
        void TemperatureChanged();
        double TryMove(MoveType move);
        void Accept();
        void Reject();
        double Cost();        
        CySimAnnealer<MoveType> Annealer { get; set; }
    }
}
