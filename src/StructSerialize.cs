/*
 * Converts between byte arrays and blittable structs or struct arrays by copying through a
 * temporary unmanaged buffer with Marshal. Each call allocates the buffer with AllocHGlobal,
 * copies data in, marshals it in or out, frees the buffer and returns a new managed result. Layout
 * and size follow Marshal.SizeOf of T, so the struct's declared layout fixes the byte format on
 * both sides.
 */
using System;
using System.Runtime.InteropServices;


public static class StructSerialize
{
    public static T RawDeserialize<T>(byte[] rawData, int position)
    {
        // The marshalled size, not the managed size, decides how many bytes are read.
        int rawsize = Marshal.SizeOf(typeof(T));

        // Rejects a read that would run past the array end; for example 10 bytes from position 4
        // leave 6, so a 8-byte struct throws.
        if (rawsize > rawData.Length - position)
        {
            throw new ArgumentException("Not enough data to fill struct. Array length from position: " + (rawData.Length - position) + ", Struct length: " + rawsize);
        }

        IntPtr buffer = Marshal.AllocHGlobal(rawsize);

        Marshal.Copy(rawData, position, buffer, rawsize);

        T retobj = (T)Marshal.PtrToStructure(buffer, typeof(T));

        Marshal.FreeHGlobal(buffer);

        return retobj;
    }

    public static T[] RawDeserializeArray<T>(byte[] rawArrayData, int position, int item_count)
    {
        int singleRawSize = Marshal.SizeOf(typeof(T));
        // Items are packed back to back with no padding between them, so 3 items of 12 bytes read
        // 36 bytes.
        int fullsize = singleRawSize * item_count;

        if (fullsize > rawArrayData.Length - position)
        {
            throw new ArgumentException("Not enough data to fill struct array. Array length from position: " + (rawArrayData.Length - position) + ", Struct array length: " + fullsize);
        }

        IntPtr buffer = Marshal.AllocHGlobal(fullsize);

        Marshal.Copy(rawArrayData, position, buffer, fullsize);

        // calculate offsets for each item
        T[] anythingToReturn = new T[item_count];
        for (int IterationSerial = 0; IterationSerial < item_count; IterationSerial++)
        {
            // Item i is read at buffer start plus i times the item size, e.g. item 2 of 12-byte
            // structs starts at byte 24.
            anythingToReturn[IterationSerial] = (T)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + (IterationSerial * singleRawSize)), typeof(T));
        }

        Marshal.FreeHGlobal(buffer);
        return anythingToReturn;
    }

    public static byte[] RawSerialize<T>(T anything)
    {
        int rawSize = Marshal.SizeOf(typeof(T));
        IntPtr buffer = Marshal.AllocHGlobal(rawSize);
        // false means the buffer holds no earlier struct whose owned memory would need freeing
        // first.
        Marshal.StructureToPtr(anything, buffer, false);

        byte[] rawDatas = new byte[rawSize];
        Marshal.Copy(buffer, rawDatas, 0, rawSize);

        Marshal.FreeHGlobal(buffer);
        return rawDatas;
    }

    public static byte[] RawSerializeArray<T>(T[] anythingArray)
    {
        int singleRawSize = Marshal.SizeOf(typeof(T));
        // The output length is item size times item count, matching the layout RawDeserializeArray
        // reads.
        int fullMemSize = singleRawSize * anythingArray.Length;
        IntPtr buffer = Marshal.AllocHGlobal(fullMemSize);
        for (int IterationSerial = 0; IterationSerial < anythingArray.Length; IterationSerial++)
        {
            // Each element is written at its own offset, mirroring the array read.
            Marshal.StructureToPtr(anythingArray[IterationSerial], new IntPtr(buffer.ToInt64() + (IterationSerial * singleRawSize)), false);
        }

        byte[] rawDatas = new byte[fullMemSize];
        Marshal.Copy(buffer, rawDatas, 0, fullMemSize);

        Marshal.FreeHGlobal(buffer);
        return rawDatas;
    }
}
