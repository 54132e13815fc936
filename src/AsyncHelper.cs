/*
 * Runs func through Task.Factory.StartNew and awaits it, so its result or exception surfaces at
 * the caller's await.
 */
using System;
using System.Threading.Tasks;

namespace RaldeZo
{
    public static class AsyncHelper
    {
        public static async Task<T> RunAsync<T>(Func<T> func)
        {
            return await Task<T>.Factory.StartNew(func);
        }
    }
}
