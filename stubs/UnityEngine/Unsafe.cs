// Stand-in for Unity.Collections.LowLevel.Unsafe.UnsafeUtility: the calls the project makes, on .NET's Unsafe.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static class UnsafeUtility
    {
        public static int SizeOf<T>() where T : struct => System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
        public static ref U As<T, U>(ref T from) => ref System.Runtime.CompilerServices.Unsafe.As<T, U>(ref from);
        public static int EnumToInt<T>(T enumValue) where T : struct, System.IConvertible => System.Convert.ToInt32(enumValue);
    }
}
