using MessagePack;
using DraviBex.SharedLogicBase;
using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Linq;
using System.Text;
using UnityDI;

namespace S
{
    /// <summary>
    /// Has no fields. The command type alone identifies the request.
    /// </summary>
    [MessagePackObject(false)]
    public class RandomModule_Random
    {
    }
}

namespace DraviBex.SharedLogic.Modules
{
    [Serializable]
    [MessagePackObject(false)]
    public class RandomModuleState
    {
        [Key(0)]
        public int RandomSeed;
    }

    /// <summary>
    /// Draws numbers from the seed kept in its state, so that client and server, running the same
    /// commands on the same profile, draw the same numbers. The first seed comes from the player id.
    /// </summary>
    public class RandomModule : SharedLogicModule<RandomModuleState>
    {
        public override int MakeDefaultStatePriority => 400;

        public override void MakeDefaultState()
        {
            base.MakeDefaultState();
            var playerId = SharedLogic.PlayerId ?? string.Empty;
            State.RandomSeed = (int)Crc32.HashToUInt32(Encoding.Unicode.GetBytes(playerId));
        }

        /// <summary>From 0 to max, both included.</summary>
        public int RandomInt(int max)
        {
            if (max <= 0)
            {
                return 0;
            }

            return (int)(Next() % ((uint)max + 1));
        }

        /// <summary>From min to max - 1; min when that range is empty.</summary>
        public int RandomInt(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }

            return min + (int)(Next() % (uint)(max - min));
        }

        /// <summary>A number from 0 up to, not including, 1.</summary>
        public decimal Random()
        {
            return Next() / 4294967296m;
        }

        public void RandomBytes(byte[] buffer)
        {
            for (var i = 0; i < buffer.Length; i++)
            {
                buffer[i] = (byte)Next();
            }
        }

        /// <summary>One of the items, each as likely as its weight is of the sum of the weights.</summary>
        public T ChooseByRandom<T>(IEnumerable<T> items, Func<T, decimal> weight)
        {
            var list = items.ToList();
            var point = Random() * list.Sum(weight);
            decimal sum = 0;
            foreach (var item in list)
            {
                sum += weight(item);
                if (point < sum)
                {
                    return item;
                }
            }

            return list.LastOrDefault();
        }

        private uint Next()
        {
            // xorshift32; zero would stay zero, so it is moved off it.
            var x = (uint)State.RandomSeed;
            if (x == 0)
            {
                x = 2463534242;
            }

            x ^= x << 13;
            x ^= x >> 17;
            x ^= x << 5;
            State.RandomSeed = (int)x;
            return x;
        }
    }
}
