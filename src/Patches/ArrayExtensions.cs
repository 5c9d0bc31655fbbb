namespace renrozo.Patches
{
    internal static class ArrayExtensions
    {
        // A copy of the array with the item added at its end (the game keeps effect lists as arrays).
        public static T[] Append<T>(this T[] array, T item)
        {
            T[] result = new T[(array?.Length ?? 0) + 1];
            array?.CopyTo(result, 0);
            result[result.Length - 1] = item;
            return result;
        }
    }
}
