using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace SimpleControls
{    
    /// <summary>
    /// Utworzenie listy zawierającej zmienną kolejność występowania wartości z zadanego zakresu.
    /// 
    /// Na przykład dla zakresu od 1 do 10 można wylosować wartości w trzech kolejnościach:
    /// - 10 6 2 3 5 1 4 7 9 8
    /// - 2 7 9 8 6 1 4 3 5 10
    /// - 6 1 5 8 7 2 3 4 9 10
    /// </summary>
    public class SimpleShuffle
    {
        /// <summary>
        /// Produces 0 to size-1, not starting at 1. Size 0 gives an empty list.
        /// </summary>
        private static List<int> GetSequenceList(int size)
        {
            List<int> result = new List<int>(size);

            //wstawienie wszytkich liczb do listy, w kolejności oryginalnej
            for (int i = 0; i < size; i++)
                result.Insert(i, i);

            return result;
        }
        private static void SwapListValue(List<int> list, int i, int j)
        {
            int x = list[i];
            list[i] = list[j];
            list[j] = x;
        }

        /// <summary>
        /// Operacje tasowania wykonywane jest przy użyciu klasy Random w inicjowanej domyślną wartością.
        /// </summary>
        public static List<int> GetRandomShuffleList(int size)
        {
            List<int> list = GetSequenceList(size);
            Random rr = new Random();

            for (int i = 0; i < list.Count; i++)
            {
                // The upper bound is exclusive, so j lies in [i, Count-1]. Including i lets an
                // element stay in place, which every Fisher-Yates step needs.
                int j = rr.Next(i, list.Count);
                SwapListValue(list, i, j);
            }

            return list;          
        }

        /// <summary>
        /// Operacje tasowania wykonywane jest przy użyciu klasy Random w inicjowanej podanym inicjatorem, za pomocą parametru: seed.
        /// </summary>
        public static List<int> GetRandomShuffleList(int size, int seed)
        {
            List<int> list = GetSequenceList(size);
            // The same seed and size always give the same order.
            Random rr = new Random(seed);

            for (int i = 0; i < list.Count; i++)
            {
                int j = rr.Next(i, list.Count);
                SwapListValue(list, i, j);
            }

            return list;
        }
        public static List<int> GetRNGCryptoShuffleList(int size)
        {
            List<int> list = new List<int>(size);

            //wstawienie wszytkich liczb do listy, w kolejności oryginalnej
            for (int i = 0; i < size; i++)
                list.Insert(i, i);

            byte[] rngbytes = new byte[4];

            RNGCryptoServiceProvider rngProvider = new RNGCryptoServiceProvider();

            for (int i = 0; i < list.Count; i++)
            {
                // Each item swaps with one of the items not yet placed (Fisher-Yates), picked from
                // 31 random bits.
                rngProvider.GetBytes(rngbytes);
                // Masking the top bit of the first byte keeps nextInt in 0 to 2^31-1, which is
                // never negative, so j stays within [i, Count-1].
                int nextInt = ((rngbytes[0] & 0x7F) << 24) | (rngbytes[1] << 16) | (rngbytes[2] << 8) | rngbytes[3];
                int j = i + nextInt % (list.Count - i);

                if (j < 0)
                    j = j * -1;

                int tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;                
            }
            rngProvider.Dispose();

            return list;
        }

        /// <summary>
        /// Null and one-element arrays come back as the same instance. Longer arrays are copied
        /// into a new array and the input is left unchanged.
        /// </summary>
        public static object[] Shuffle(object[] arr)
        {
            if (arr == null || arr.Length < 2)
                return arr;

            List<int> list = GetRNGCryptoShuffleList(arr.Length);
            object[] result = new object[arr.Length];

            for (int i = 0; i < list.Count; i++)
                result[i] = arr[list[i]];            

            return result;
        }
    }
}
