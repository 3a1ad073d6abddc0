/*
 * Reference-counts pooled variables: Retain adds one, and Release subtracts one and hands the
 * object back to GameEntry.Pool once the count drops below one.
 */
using System;
using UnityEngine;

namespace PridaVia
{
    public abstract class VariableBase
    {
        public byte ReferenceCount { get; private set; }

        public abstract Type Type
        {
            get;
        }

        public void Retain()
        {
            ++ReferenceCount;
        }

        public void Release()
        {
            // The count is a byte, so 0 minus 1 wraps to 255 in unchecked code, which is not below
            // 1, and nothing is enqueued.
            --ReferenceCount;

            if (ReferenceCount < 1)
            {
                GameEntry.Pool.EnqueueVarObject(this);
            }
        }
    }
}
