using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static unsafe void CopyStyleToEntity(bl* style, ᜏ* entity)
    {
        // Only the values 0, 1 and 2 are copied. Any other value leaves the entity's field as it
        // was.
        switch (*(int*)((byte*)style + 32))
        {
            case 0:
                *(int*)((byte*)entity + 16) = 0;
                break;
            case 1:
                *(int*)((byte*)entity + 16) = 1;
                break;
            case 2:
                *(int*)((byte*)entity + 16) = 2;
                break;
        }
        switch (*(int*)((byte*)style + 40))
        {
            case 0:
                *(int*)((byte*)entity + 80) = 0;
                break;
            case 1:
                *(int*)((byte*)entity + 80) = 1;
                break;
            case 2:
                *(int*)((byte*)entity + 80) = 2;
                break;
        }
        *(double*)((byte*)entity + 24) = *(double*)((byte*)style + 48);
        *(double*)((byte*)entity + 32) = *(double*)((byte*)style + 56);
        ᜀ((ᢎ*)((byte*)entity + 40), (ᢎ*)((byte*)style + 168));
        ᜁ((ᠷ*)((byte*)entity + 68), (ᠷ*)((byte*)style + 196));
        *(int*)((byte*)entity + 696) = *(int*)((byte*)style + 72);
        *(double*)((byte*)entity + 704) = *(double*)((byte*)style + 80);
        // The field at 732 holds the inverse of the style value, and the field at 4 holds the
        // inverse of that, so the two always disagree.
        int flag = *(int*)((byte*)style + 128) == 0 ? 1 : 0;
        *(int*)((byte*)entity + 732) = flag;
        *(int*)((byte*)entity + 4) = flag == 0 ? 1 : 0;
        *(int*)((byte*)entity + 8) = *(int*)((byte*)style + 136) == 0 ? 0 : 1;
        *(int*)((byte*)entity + 692) = 1;
        *(int*)((byte*)entity + 792) = *(int*)((byte*)style + 140) == 0 ? 1 : 0;
        *(int*)((byte*)entity + 12) = *(int*)((byte*)style + 140) == 1 ? 1 : 0;
        *(int*)((byte*)entity + 924) = *(int*)((byte*)style + 148);
        *(int*)((byte*)entity + 964) = *(int*)((byte*)style + 156);
        *(int*)((byte*)entity + 968) = *(int*)((byte*)style + 160);
    }

    internal static unsafe void CopyStyleToDetail(bl* style, dq* detail)
    {
        // The shared entity fields are copied first. The detail-specific fields below then
        // overwrite offset 80, which the shared copy had filled from a different style field.
        CopyStyleToEntity(style, (ᜏ*)detail);
        *(int*)((byte*)detail + 80) = *(int*)((byte*)style + 88);
        *(int*)((byte*)detail + 84) = *(int*)((byte*)style + 92);
        *(int*)((byte*)detail + 88) = *(int*)((byte*)style + 96);
        *(int*)((byte*)detail + 92) = *(int*)((byte*)style + 100);
        *(double*)((byte*)detail + 104) = *(double*)((byte*)style + 104);
        *(double*)((byte*)detail + 112) = *(double*)((byte*)style + 112);
        *(int*)((byte*)detail + 120) = *(int*)((byte*)style + 120);
        *(int*)((byte*)detail + 124) = *(int*)((byte*)style + 124);
        *(int*)((byte*)detail + 128) = *(int*)((byte*)style + 128);
        *(int*)((byte*)detail + 132) = *(int*)((byte*)style + 132);
        *(int*)((byte*)detail + 136) = *(int*)((byte*)style + 136);
        ᜀ((ᢎ*)((byte*)detail + 164), (ᢎ*)((byte*)style + 168));
        ᜁ((ᠷ*)((byte*)detail + 192), (ᠷ*)((byte*)style + 196));
        *(int*)((byte*)detail + 96) = *(int*)((byte*)style + 140);
        switch (*(int*)((byte*)style + 144))
        {
            case 0:
                *(int*)((byte*)detail + 140) = 0;
                break;
            case 1:
                *(int*)((byte*)detail + 140) = 1;
                break;
            case 2:
                *(int*)((byte*)detail + 140) = 2;
                break;
        }
    }

    internal static unsafe void CopyDetailToStyle(bl* style, dq* detail)
    {
        // The reverse copy fills the shared fields first, so the fields written after it take
        // precedence.
        ᜀ((ᜏ*)detail, style);
        *(int*)((byte*)style + 88) = *(int*)((byte*)detail + 80);
        *(int*)((byte*)style + 92) = *(int*)((byte*)detail + 84);
        *(int*)((byte*)style + 96) = *(int*)((byte*)detail + 88);
        *(int*)((byte*)style + 100) = *(int*)((byte*)detail + 92);
        *(double*)((byte*)style + 104) = *(double*)((byte*)detail + 104);
        *(double*)((byte*)style + 112) = *(double*)((byte*)detail + 112);
        *(int*)((byte*)style + 120) = *(int*)((byte*)detail + 120);
        *(int*)((byte*)style + 124) = *(int*)((byte*)detail + 124);
        *(int*)((byte*)style + 128) = *(int*)((byte*)detail + 128);
        *(int*)((byte*)style + 132) = *(int*)((byte*)detail + 132);
        *(int*)((byte*)style + 136) = *(int*)((byte*)detail + 136);
        ᜀ((ᢎ*)((byte*)style + 168), (ᢎ*)((byte*)detail + 164));
        ᜁ((ᠷ*)((byte*)style + 196), (ᠷ*)((byte*)detail + 192));
        *(int*)((byte*)style + 140) = *(int*)((byte*)detail + 96);
        switch (*(int*)((byte*)detail + 140))
        {
            case 0:
                *(int*)((byte*)style + 144) = 0;
                break;
            case 1:
                *(int*)((byte*)style + 144) = 1;
                break;
            case 2:
                *(int*)((byte*)style + 144) = 2;
                break;
        }
        *(int*)((byte*)style + 64) = 1;
        int kind = *(int*)((byte*)style + 88);
        if (kind != 0)
        {
            // The unsigned subtraction selects kinds 1 to 5 only. A negative kind wraps to a large
            // value and, like kinds above 5, leaves both fields unchanged. Kind 0 sets both fields
            // instead.
            if ((uint)(kind - 1) <= 4u)
            {
                *(int*)((byte*)style + 68) = 0;
                *(int*)((byte*)style + 32) = 0;
            }
        }
        else
        {
            *(int*)((byte*)style + 68) = 1;
            *(int*)((byte*)style + 32) = 1;
        }
    }

    internal static unsafe void CopyStyleToSettings(bl* style, ᡆ* settings)
    {
        // Each value is copied only when its presence flag in the style is set. Otherwise only the
        // settings bit is cleared, and the stored double keeps its previous value.
        if (*(int*)((byte*)style + 16) != 0)
        {
            SetFlag(settings, 8u);
            *(double*)((byte*)settings + 88) = *(double*)((byte*)style + 24);
        }
        else
            ClearFlag(settings, 8u);
        if (*(int*)((byte*)style + 32) != 0)
        {
            SetFlag(settings, 16u);
            *(double*)((byte*)settings + 96) = *(double*)((byte*)style + 40);
        }
        else
            ClearFlag(settings, 16u);
        if (*(int*)((byte*)style + 48) != 0)
        {
            SetFlag(settings, 32u);
            *(double*)((byte*)settings + 104) = *(double*)((byte*)style + 56);
        }
        else
            ClearFlag(settings, 32u);
        if (*(int*)((byte*)style + 64) != 0)
        {
            SetFlag(settings, 1u);
            // Bit 2 is updated only while bit 1 is being set. When bit 1 is cleared, bit 2 keeps
            // its old state.
            if (*(int*)((byte*)style + 96) != 0)
                SetFlag(settings, 2u);
            else
                ClearFlag(settings, 2u);
        }
        else
            ClearFlag(settings, 1u);
        if (*(int*)((byte*)style + 68) != 0)
            SetFlag(settings, 4u);
        else
            ClearFlag(settings, 4u);
        *(int*)((byte*)settings + 20) = *(int*)((byte*)style + 72);
        *(double*)((byte*)settings + 40) = *(double*)((byte*)style + 104);
        *(double*)((byte*)settings + 48) = *(double*)((byte*)style + 112);
        ᜀ((ᢎ*)((byte*)settings + 56), (ᢎ*)((byte*)style + 168));
        ᜁ((ᠷ*)((byte*)settings + 84), (ᠷ*)((byte*)style + 196));
        *(int*)((byte*)settings + 12) = *(int*)((byte*)style + 124);
        *(int*)((byte*)settings + 16) = *(int*)((byte*)style + 120);
        // A zero style value leaves the field at 112 untouched rather than setting it.
        if (*(int*)((byte*)style + 128) != 0)
            *(int*)((byte*)settings + 112) = 0;
        *(int*)((byte*)settings + 4) = *(int*)((byte*)style + 136) == 1 ? 1 : 0;
        *(int*)((byte*)settings + 28) = *(int*)((byte*)style + 140);
        switch (*(int*)((byte*)style + 144))
        {
            case 0:
                *(int*)((byte*)settings + 32) = 0;
                break;
            case 1:
                *(int*)((byte*)settings + 32) = 1;
                break;
            case 2:
                *(int*)((byte*)settings + 32) = 2;
                break;
        }
    }

    internal static unsafe void ResetState(fu* state)
    {
        // Every contained array is emptied, and the value 10000 is stored at 40 after each reset.
        ᜀ((ᪧ*)state, 0, -1);
        ᜀ((gc*)((byte*)state + 20), 0, -1);
        *(int*)((byte*)state + 40) = 10000;
        RemoveAll((ᨴ*)((byte*)state + 44));
        ᜀ((gc*)((byte*)state + 64), 0, -1);
        ᜀ((ᪧ*)((byte*)state + 84), 0, -1);
    }

    /// <summary>
    /// Each 48-byte element is released before the buffer itself is freed. The pointer is then set
    /// to zero, so calling this again only resets the count and capacity.
    /// </summary>
    internal static unsafe void RemoveAll(ᨴ* array)
    {
        int* data = (int*)((byte*)array + 4);
        if (*data != 0)
        {
            int* count = (int*)((byte*)array + 8);
            for (int index = 0, offset = 0; index < *count; index++, offset += 48)
                ᜀ(*data + offset);
            ᜄ(*data);
            *data = 0;
        }
        *(int*)((byte*)array + 12) = 0;
        *(int*)((byte*)array + 8) = 0;
    }

    /// <summary>
    /// The array first grows by one, and then the element is copied into the new last slot. The
    /// returned index is the count before the call, for example 3 when three elements were present.
    /// </summary>
    internal static unsafe int Add(ᨴ* array, bd* element)
    {
        int index = *(int*)((byte*)array + 8);
        if (index < 0)
            aoi();
        ᜀ(array, index + 1, -1);
        ᜀ(index * 48 + *(int*)((byte*)array + 4), element);
        return index;
    }

    internal static unsafe void Serialize(ᨴ* array, bt* archive)
    {
        // When bit 0 of the archive flags is clear, the element count is written. When it is set,
        // the count is read back and the array is resized to it before the element bytes are
        // filled in. The same bit picks the direction in SerializeElements.
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
            ᜀ(archive, (uint)*(int*)((byte*)array + 8));
        else
            ᜀ(array, (int)ᜀ(archive), -1);
        SerializeElements(archive, (bd*)*(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }

    internal static unsafe void SerializeElements(bt* archive, bd* elements, int count)
    {
        // A non-zero count with no buffer ends in aoi. A count of zero with a null buffer is
        // accepted and nothing is transferred.
        if (count != 0 && elements == null)
            aoi();
        uint remaining = (uint)count;
        bd* current = elements;
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
        {
            while (remaining > 0u)
            {
                // 44739242 is the largest element count whose size in bytes fits in a signed
                // 32-bit value: 44739242 * 48 = 2147483616. Each write therefore stays below 2^31
                // bytes.
                uint chunk = remaining < 44739242u ? remaining : 44739242u;
                uint size = chunk * 48u;
                aqu(archive, (void*)current, size);
                remaining = remaining - chunk;
                current = (bd*)((byte*)current + size);
            }
        }
        else
        {
            while (remaining > 0u)
            {
                uint chunk = remaining < 44739242u ? remaining : 44739242u;
                uint size = chunk * 48u;
                // A short read stops the transfer and reports code 3 through ᜀ. The elements read
                // before the failure stay in the buffer.
                if (ᜀ(archive, (void*)current, size) != size)
                {
                    ᜀ(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                current = (bd*)((byte*)current + size);
            }
        }
    }

    /// <summary>
    /// An out-of-range index, including any negative index, goes to aoi. Null is returned only if
    /// that call comes back.
    /// </summary>
    internal static unsafe uint* ElementAt(gc* array, int index)
    {
        if (index >= 0 && index < *(int*)((byte*)array + 8))
            return (uint*)(index * 4 + *(int*)((byte*)array + 4));
        aoi();
        return null;
    }

    internal static unsafe void Serialize(cf* array, bt* archive)
    {
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
            ᜀ(archive, (uint)*(int*)((byte*)array + 8));
        else
            ᜀ(array, (int)ᜀ(archive), -1);
        ᜀ(archive, *(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }

    /// <summary>
    /// When the field at 24 is zero, the result is 1.0 and the stored values are never divided, so
    /// a zero denominator is not reached in that case.
    /// </summary>
    internal static unsafe double GetInverseRatio(ᢉ* ratio)
    {
        if ((uint)*(int*)((byte*)ratio + 24) > 0u)
            return *(double*)((byte*)ratio + 16) / *(double*)ratio;
        return 1.0;
    }

    /// <summary>
    /// This is the reciprocal of GetInverseRatio, for example 2.0 against 0.5. It returns 1.0 under
    /// the same condition.
    /// </summary>
    internal static unsafe double GetRatio(ᢉ* ratio)
    {
        if ((uint)*(int*)((byte*)ratio + 24) > 0u)
            return *(double*)ratio / *(double*)((byte*)ratio + 16);
        return 1.0;
    }

    internal static unsafe ឃ* GetState()
    {
        return ᜥ();
    }

    internal static unsafe ឃ* GetStateAlternate()
    {
        return ᜥ();
    }

    internal static unsafe ឃ* GetThreadState()
    {
        return ᜢ();
    }

    internal static unsafe void Destroy(ez* list)
    {
        aos((ᠿ*)list);
    }

    internal static unsafe void Destroy(ភ* list)
    {
        aos((ᠿ*)list);
    }

    /// <summary>
    /// Nothing changes unless the flag at 76 is set. Unit 1 divides by 100 and unit 2 divides by
    /// 1000, so 250 becomes 2.5 or 0.25. Other units leave the value unchanged.
    /// </summary>
    internal static unsafe void ScaleFromUnits(ᜏ* entity, double* value)
    {
        if (*(int*)((byte*)entity + 76) == 0)
            return;
        int unit = *(int*)((byte*)entity + 80);
        if (unit != 1)
        {
            if (unit == 2)
                *value = *value / 1000.0;
        }
        else
            *value = *value / 100.0;
    }

    internal static unsafe int IsSupportedI(fj* entity)
    {
        return 1;
    }

    internal static unsafe ᨸ* GetTransforms(fj* entity, aa* source)
    {
        return ᜀ((er*)source);
    }

    internal static unsafe int QueryBase(fj* entity)
    {
        return ᜀ((ᦖ*)entity);
    }

    internal static unsafe int Notify(fj* entity, et kind, byte code, void* data)
    {
        return 0;
    }

    /// <summary>
    /// The context is stored as a 32-bit value, which matches the 32-bit pointers this layout
    /// assumes.
    /// </summary>
    internal static unsafe int SetContext(fj* entity, ah* context)
    {
        *(int*)((byte*)entity + 244) = (int)context;
        return 1;
    }

    internal static unsafe int Add(ភ* list, be* element)
    {
        int index = *(int*)((byte*)list + 8);
        ᜀ((ᠿ*)list, index, (dd*)element);
        return index;
    }

    internal static unsafe ᢍ* ElementAt(ᨣ* array, int index)
    {
        if (index >= 0 && index < *(int*)((byte*)array + 8))
            return (ᢍ*)(index * 64 + *(int*)((byte*)array + 4));
        aoi();
        return null;
    }

    internal static unsafe void Serialize(cb* array, bt* archive)
    {
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
            ᜀ(archive, (uint)*(int*)((byte*)array + 8));
        else
            ᜀ(array, (int)ᜀ(archive), -1);
        ᜀ(archive, *(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }

    internal static unsafe void Serialize(cc* array, bt* archive)
    {
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
            ᜀ(archive, (uint)*(int*)((byte*)array + 8));
        else
            ᜀ(array, (int)ᜀ(archive), -1);
        SerializeElements(archive, (ᡭ*)*(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }

    internal static unsafe void Serialize(cd* array, bt* archive)
    {
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
            ᜀ(archive, (uint)*(int*)((byte*)array + 8));
        else
            ᜀ(array, (int)ᜀ(archive), -1);
        ᜀ(archive, *(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }

    internal static unsafe void SerializeElements(bt* archive, ᨖ** elements, int count)
    {
        if (count != 0 && elements == null)
            aoi();
        uint remaining = (uint)count;
        ᨖ** current = elements;
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
        {
            while (remaining > 0u)
            {
                // 536870911 * 4 = 2147483644 bytes, so each chunk of 4-byte entries stays below
                // 2^31.
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                aqu(archive, (void*)current, chunk * 4u);
                remaining = remaining - chunk;
                current = (ᨖ**)((byte*)current + chunk * 4u);
            }
        }
        else
        {
            while (remaining > 0u)
            {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint size = chunk * 4u;
                if (ᜀ(archive, (void*)current, size) != size)
                {
                    ᜀ(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                current = (ᨖ**)((byte*)current + chunk * 4u);
            }
        }
    }

    internal static unsafe void SerializeElements(bt* archive, ᡭ* elements, int count)
    {
        if (count != 0 && elements == null)
            aoi();
        uint remaining = (uint)count;
        ᡭ* current = elements;
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
        {
            while (remaining > 0u)
            {
                // 29826161 * 72 = 2147483592 bytes, the largest whole number of 72-byte elements
                // below 2^31.
                uint chunk = remaining < 29826161u ? remaining : 29826161u;
                uint size = chunk * 72u;
                aqu(archive, (void*)current, size);
                remaining = remaining - chunk;
                current = (ᡭ*)((byte*)current + size);
            }
        }
        else
        {
            while (remaining > 0u)
            {
                uint chunk = remaining < 29826161u ? remaining : 29826161u;
                uint size = chunk * 72u;
                if (ᜀ(archive, (void*)current, size) != size)
                {
                    ᜀ(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                current = (ᡭ*)((byte*)current + size);
            }
        }
    }

    internal static unsafe void SerializeElements(bt* archive, ᥥ* elements, int count)
    {
        if (count != 0 && elements == null)
            aoi();
        uint remaining = (uint)count;
        ᥥ* current = elements;
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
        {
            while (remaining > 0u)
            {
                // 268435455 * 8 = 2147483640 bytes, the largest whole number of 8-byte elements
                // below 2^31.
                uint chunk = remaining < 268435455u ? remaining : 268435455u;
                aqu(archive, (void*)current, chunk * 8u);
                remaining = remaining - chunk;
                current = (ᥥ*)((byte*)current + chunk * 8u);
            }
        }
        else
        {
            while (remaining > 0u)
            {
                uint chunk = remaining < 268435455u ? remaining : 268435455u;
                uint size = chunk * 8u;
                if (ᜀ(archive, (void*)current, size) != size)
                {
                    ᜀ(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                current = (ᥥ*)((byte*)current + chunk * 8u);
            }
        }
    }

    internal static double AbsoluteValue(double value)
    {
        return Math.Abs(value);
    }

    internal static unsafe ae* GetAttachment(fo* entity)
    {
        return (ae*)*(int*)((byte*)entity + 664);
    }

    internal static unsafe void ApplyTransform(fo* entity, ᢴ* source, double* value, w* context, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        // The base transform runs first, and then the object stored at 240 is updated with the
        // same source.
        ᜀ((fj*)entity, source, value, context, flag);
        ᜀ(*(int*)((byte*)entity + 240), source);
        ᜀ(*(int*)((byte*)entity + 240), value);
    }

    internal static unsafe void ApplyTransform(fo* entity, ᢴ* source, w* context, [MarshalAs(UnmanagedType.U1)] bool flag)
    {
        ᜀ((fj*)entity, source, context, flag);
        ᜀ(*(int*)((byte*)entity + 240), source);
    }

    /// <summary>
    /// A negative length is turned positive by moving the start to the other end. For example,
    /// start 10 with length -4 becomes start 6 with length 4, which covers the same span.
    /// </summary>
    internal static unsafe void NormalizeRange(y* range)
    {
        if (*(double*)((byte*)range + 8) < 0.0)
        {
            *(double*)range = *(double*)((byte*)range + 8) + *(double*)range;
            *(double*)((byte*)range + 8) = -*(double*)((byte*)range + 8);
        }
    }

    /// <summary>
    /// Multiplies the X and Y scale factors of every transform in the chain. Only the sign of the
    /// final product matters: one negative axis (for example X factors 2 and -1 with Y factor 3)
    /// gives a negative product and a result of 0. Two negative axes cancel out and give 1. An
    /// empty chain leaves both products at 1.0 and gives 1.
    /// </summary>
    internal static unsafe int IsNotMirrored(ᨸ* transforms)
    {
        double productX = 1.0;
        double productY = 1.0;
        int count = *(int*)((byte*)transforms + 8);
        for (int index = count - 1; index >= 0; index--)
        {
            // The count is read once before the loop, so this bound check cannot fail while the
            // loop walks downward from count - 1.
            if (index >= count)
            {
                aoi();
                break;
            }
            ᨏ* transform = (ᨏ*)(*(int*)((byte*)transforms + 4) + index * 160);
            productX = *(double*)((byte*)transform + 60) * productX;
            productY = *(double*)((byte*)transform + 68) * productY;
        }
        return productY * productX < 0.0 ? 0 : 1;
    }

    internal static unsafe int ValidateFirstEntry(fj* entity)
    {
        // The first entry must exist. An empty list goes to aoi before the first entry is read.
        ᪧ* entries = (ᪧ*)(*(int*)((byte*)entity + 288) + 1052);
        if (0 >= *(int*)((byte*)entries + 8))
            aoi();
        // When the first entry's check gives zero or less, 1 is returned without consulting the
        // entity.
        if (ᜁ(*(int*)((byte*)entries + 4)) <= 0)
            return 1;
        return ᜀ(entity, *(int*)((byte*)entity + 288) + 16);
    }

    /// <summary>
    /// Returns 1 when the magnitudes differ beyond ᜃ's test. Signs are ignored, so -3 and 3 give 0.
    /// </summary>
    internal static int AreMagnitudesDifferent(double first, double second)
    {
        return !ᜃ(Math.Abs(Math.Abs(first) - Math.Abs(second))) ? 1 : 0;
    }

    /// <summary>
    /// The rotation is added onto whatever the caller already stored there and is never reset here,
    /// so the caller must initialise it. The scales start from initialScale and are multiplied by
    /// each transform's factors from the last transform to the first.
    /// </summary>
    internal static unsafe void GetAccumulatedScale(fj* entity, double initialScale, double fallbackScale, double* scaleX, double* scaleY, double* rotation)
    {
        *scaleY = initialScale;
        *scaleX = initialScale;
        ᨸ* transforms = ᜀ(entity, *(int*)((byte*)entity + 232));
        int count = *(int*)((byte*)transforms + 8);
        for (int index = count - 1; index >= 0; index--)
        {
            if (index >= *(int*)((byte*)transforms + 8))
            {
                aoi();
                break;
            }
            ᨏ* transform = (ᨏ*)(*(int*)((byte*)transforms + 4) + index * 160);
            *rotation = *(double*)((byte*)transform + 88) + *rotation;
            *scaleX = *(double*)((byte*)transform + 60) * *scaleX;
            *scaleY = *(double*)((byte*)transform + 68) * *scaleY;
            *scaleX = Math.Abs(*scaleX);
            *scaleY = Math.Abs(*scaleY);
        }
        // With no transforms the loop never runs, and fallbackScale replaces initialScale on both
        // axes.
        if (*(int*)((byte*)transforms + 8) < 1)
        {
            *scaleY = fallbackScale;
            *scaleX = fallbackScale;
        }
    }

    /// <summary>
    /// Returns 1 as soon as a transform has clearly different X and Y magnitudes, leaving the scale
    /// accumulated up to that point. It returns 0 when the chain is empty or when every transform
    /// was uniform. For example, factors (2, -2) then (3, 3) give a scale of 6 and a return of 0.
    /// </summary>
    internal static unsafe int GetUniformScale(fj* entity, double* scale, double* rotation)
    {
        *scale = 1.0;
        *rotation = 0.0;
        ᨸ* transforms = ᜀ(entity, *(int*)((byte*)entity + 232));
        int count = *(int*)((byte*)transforms + 8);
        if (count < 1)
            return 0;
        for (int index = count - 1; index >= 0; index--)
        {
            if (index >= *(int*)((byte*)transforms + 8))
            {
                aoi();
                break;
            }
            ᨏ* transform = (ᨏ*)(*(int*)((byte*)transforms + 4) + index * 160);
            *rotation = *(double*)((byte*)transform + 88) + *rotation;
            double x = *(double*)((byte*)transform + 60);
            double y = *(double*)((byte*)transform + 68);
            // The tolerance test belongs to ᜃ. Only magnitudes are compared, so (2, -2) still
            // counts as uniform.
            if (!ᜃ(Math.Abs(Math.Abs(x) - Math.Abs(y))))
                return 1;
            *scale = (Math.Abs(y) + Math.Abs(x)) * 0.5 * *scale;
        }
        return 0;
    }

    internal static unsafe int IsSupportedA(fj* entity)
    {
        return 1;
    }

    internal static unsafe int IsSupportedB(fj* entity)
    {
        return 1;
    }

    internal static unsafe int IsSupportedC(fj* entity)
    {
        return 1;
    }

    internal static unsafe int IsSupportedD(fj* entity)
    {
        return 1;
    }

    internal static unsafe int IsSupportedE(fj* entity)
    {
        return 1;
    }

    internal static unsafe int IsSupportedF(fj* entity)
    {
        return 1;
    }

    /// <summary>
    /// Several input kinds share one result. Any kind not listed stays 0, the same value as kind
    /// 12.
    /// </summary>
    internal static ᣥ ConvertKind(l kind)
    {
        ᣥ result = (ᣥ)0;
        switch (kind)
        {
            case (l)0:
                result = (ᣥ)14;
                break;
            case (l)1:
                result = (ᣥ)19;
                break;
            case (l)2:
                result = (ᣥ)6;
                break;
            case (l)3:
                result = (ᣥ)16;
                break;
            case (l)4:
                result = (ᣥ)9;
                break;
            case (l)5:
            case (l)6:
                result = (ᣥ)4;
                break;
            case (l)7:
                result = (ᣥ)14;
                break;
            case (l)8:
                result = (ᣥ)15;
                break;
            case (l)9:
                result = (ᣥ)5;
                break;
            case (l)10:
                result = (ᣥ)15;
                break;
            case (l)11:
                result = (ᣥ)20;
                break;
            case (l)12:
                result = (ᣥ)0;
                break;
            case (l)13:
                result = (ᣥ)19;
                break;
            case (l)14:
            case (l)15:
            case (l)16:
                result = (ᣥ)3;
                break;
            case (l)17:
                result = (ᣥ)10;
                break;
            case (l)18:
            case (l)19:
                result = (ᣥ)5;
                break;
        }
        return result;
    }

    internal static unsafe int IsSupportedG(fj* entity)
    {
        return 1;
    }

    internal static unsafe int IsSupportedH(fj* entity)
    {
        return 1;
    }

    internal static unsafe x* ElementAt(bu* array, int index)
    {
        if (index >= 0 && index < *(int*)((byte*)array + 8))
            return (x*)(index * 32 + *(int*)((byte*)array + 4));
        aoi();
        return null;
    }

    internal static unsafe int GetCount(cc* array)
    {
        return *(int*)((byte*)array + 8);
    }

    /// <summary>
    /// The buffer is freed without a per-element release, so this form fits elements that own no
    /// resources.
    /// </summary>
    internal static unsafe void RemoveAll(cc* array)
    {
        uint data = (uint)*(int*)((byte*)array + 4);
        if (data != 0U)
        {
            ᜄ(data);
            *(int*)((byte*)array + 4) = 0;
        }
        *(int*)((byte*)array + 12) = 0;
        *(int*)((byte*)array + 8) = 0;
    }

    internal static unsafe ᡭ* ElementAt(cc* array, int index)
    {
        if (index >= 0 && index < *(int*)((byte*)array + 8))
            return (ᡭ*)(index * 72 + *(int*)((byte*)array + 4));
        aoi();
        return null;
    }

    internal static unsafe void Serialize(ឤ* array, bt* archive)
    {
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
            ᜀ(archive, (uint)*(int*)((byte*)array + 8));
        else
            ᜀ(array, (int)ᜀ(archive), -1);
        ᜀ(archive, *(int*)((byte*)array + 4), *(int*)((byte*)array + 8));
    }

    internal static unsafe void SerializeElements(bt* archive, ᦷ* elements, int count)
    {
        if (count != 0 && elements == null)
            aoi();
        uint remaining = (uint)count;
        ᦷ* current = elements;
        if ((*(int*)((byte*)archive + 24) & 1) == 0)
        {
            while (remaining > 0u)
            {
                // This uses the same 4-byte chunk limit as the pointer overload: 536870911 * 4
                // stays below 2^31.
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                aqu(archive, (void*)current, chunk * 4u);
                remaining = remaining - chunk;
                current = (ᦷ*)((byte*)current + chunk * 4u);
            }
        }
        else
        {
            while (remaining > 0u)
            {
                uint chunk = remaining < 536870911u ? remaining : 536870911u;
                uint size = chunk * 4u;
                if (ᜀ(archive, (void*)current, size) != size)
                {
                    ᜀ(3, 0);
                    return;
                }
                remaining = remaining - chunk;
                current = (ᦷ*)((byte*)current + chunk * 4u);
            }
        }
    }

    internal static unsafe void Destroy(ᦋ* value)
    {
        ᜂ((ᠷ*)value);
    }

    internal static unsafe ᦋ* Assign(ᦋ* target, ᦋ* source)
    {
        ᜁ((ᠷ*)target, (ᠷ*)source);
        *(double*)((byte*)target + 8) = *(double*)((byte*)source + 8);
        *(double*)((byte*)target + 16) = *(double*)((byte*)source + 16);
        return target;
    }

    internal static unsafe ឃ* GetThreadStateAlternate()
    {
        return ᜢ();
    }

    /// <summary>
    /// Returns 1 if any bit of the mask is set, not only when all of them are.
    /// </summary>
    internal static unsafe int HasFlag(ᡆ* settings, uint flag)
    {
        return (*(int*)((byte*)settings + 24) & (int)flag) == 0 ? 0 : 1;
    }

    internal static unsafe void SetFlag(ᡆ* settings, uint flag)
    {
        *(int*)((byte*)settings + 24) = *(int*)((byte*)settings + 24) | (int)flag;
    }

    internal static unsafe void ClearFlag(ᡆ* settings, uint flag)
    {
        *(int*)((byte*)settings + 24) = *(int*)((byte*)settings + 24) & ~(int)flag;
    }

    /// <summary>
    /// This is the inverse of ScaleFromUnits, but it has no enabling flag. Unit 1 turns 2.5 into
    /// 250, and unit 2 turns 0.25 into 250.
    /// </summary>
    internal static unsafe void ScaleToUnits(ᡆ* settings, double* value)
    {
        int unit = *(int*)((byte*)settings + 32);
        if (unit != 1)
        {
            if (unit == 2)
                *value = *value * 1000.0;
        }
        else
            *value = *value * 100.0;
    }
}
