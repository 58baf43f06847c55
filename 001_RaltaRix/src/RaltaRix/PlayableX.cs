/*
 * Extensions for Unity Playable graphs that locate, disconnect and clear a playable's input ports.
 * Inputs are matched by comparing playable handles, and both PurgeInputs variants destroy the
 * removed input playables as well as disconnecting them.
 */
using Playable = UnityEngine.Playables.Playable;
using UnityEngine;
using System;
using UnityEngine.Playables;

namespace RaltaRix
{
    public static class PlayableX
    {
        public static int InputPortOf<U,V>(this U playable, V input)
            where U : struct, IPlayable
            where V : struct, IPlayable
        {
            for (var i = 0; i < playable.GetInputCount(); i++)
                if (playable.GetInput(i).GetHandle().Equals(input.GetHandle()))
                    return i;
            return -1;
        }

        /// <summary>
        /// Only the first port holding input is disconnected; that port stays empty and the input
        /// count is unchanged.
        /// </summary>
        public static bool DisconnectInput<U,V>(this U playable, V input)
            where U : struct, IPlayable
            where V : struct, IPlayable
        {
            for (var i = 0; i < playable.GetInputCount(); i++)
                if (playable.GetInput(i).GetHandle().Equals(input.GetHandle()))
                {
                    playable.DisconnectInput(i);
                    return true;
                }
            
            return false;
        }

        public static void PurgeInputs<U>(this U playable) where U : struct, IPlayable
        {
            for (var i = 0; i < playable.GetInputCount(); i++)
            {
                var input = playable.GetInput(i);
                playable.DisconnectInput(i);
                input.Destroy();
            }

            playable.SetInputCount(0);
        }

        /// <summary>
        /// Compacts the ports: each kept input that comes after the first destroyed one moves down
        /// into the lowest free port, keeping its order, and the count is then cut to the number
        /// kept. Example: inputs A, B, C, D with B removed move C to port 1 and D to port 2,
        /// leaving 3 ports.
        /// </summary>
        public static void PurgeInputs<U>(this U playable, Func<Playable,float,bool> criteria) where U : struct, IPlayable
        {
            var inputCount = playable.GetInputCount();
            var firstSwapIndex = -1;
            var newInputCount = 0;
            for (var i = 0; i < inputCount; i++)
            {
                var input = playable.GetInput(i);

                if (criteria(input, playable.GetInputWeight(i)))
                {
                    playable.DisconnectInput(i);
                    input.Destroy();
                    firstSwapIndex = firstSwapIndex == -1 ? i : firstSwapIndex;
                }
                else if (firstSwapIndex != -1)
                {
                    var weight = playable.GetInputWeight(i);
                    // The input is disconnected from its old port before being connected to the
                    // lower one with weight 0, and its saved weight is then restored on the new
                    // port.
                    playable.DisconnectInput(i);
                    playable.ConnectInput(firstSwapIndex, input, 0);
                    playable.SetInputWeight(firstSwapIndex, weight);
                    newInputCount++;
                    firstSwapIndex++;
                }
                else
                {
                    newInputCount++;
                }
            }
            playable.SetInputCount(newInputCount);
        }
    }

}
