using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Simulated annealing over a solution that tries, accepts and rejects moves: a worse move is
    /// accepted with probability exp(-delta / temperature), and the temperature falls by the
    /// cooling factor after each round of moves.
    /// </summary>
    public class CySimAnnealer<MoveType>
    {
        private readonly ICySimAnnealStatefulSoln<MoveType> m_soln;
        private readonly ICyRandom m_random;

        public CySimAnnealer(ICySimAnnealStatefulSoln<MoveType> soln, ICyRandom random)
        {
            m_soln = soln;
            m_random = random;
            soln.Annealer = this;
        }

        /// <summary>
        /// Runs the given number of moves; returns the final cost.
        /// </summary>
        public double Run(int moves, int movesPerTemperature, double temperature, double cooling)
        {
            for (int i = 0; i < moves; i++)
            {
                if (i > 0 && i % movesPerTemperature == 0)
                {
                    temperature *= cooling;
                    m_soln.TemperatureChanged();
                }
                MoveType move = m_soln.GenerateRandomMove((double)i / moves, temperature);
                double delta = m_soln.TryMove(move);
                if (delta <= 0 || (temperature > 0 && m_random.NextDouble() < Math.Exp(-delta / temperature)))
                {
                    m_soln.Accept();
                }
                else
                {
                    m_soln.Reject();
                }
            }
            return m_soln.Cost();
        }
    }
}
