// Stand-in for the PlayMaker FSM runtime (HutongGames.PlayMaker): named variables and variable sets.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        private string name;
        private bool useVariable;

        protected NamedVariable() { }
        protected NamedVariable(string name) { Name = name; useVariable = !string.IsNullOrEmpty(name); }

        public string Name { get => name; set => name = value; }
        public bool UseVariable { get => useVariable; set => useVariable = value; }
        // A field marked "use variable" with no variable named is unset.
        public bool IsNone => useVariable && string.IsNullOrEmpty(name);
        public abstract VariableType VariableType { get; }
        public abstract object RawValue { get; set; }
        public virtual NamedVariable Clone() => (NamedVariable)MemberwiseClone();
        public override string ToString() => RawValue == null ? "None" : RawValue.ToString();
    }

    [Serializable]
    public abstract class NamedVariable<T> : NamedVariable
    {
        protected T value;
        protected NamedVariable() { }
        protected NamedVariable(string name) : base(name) { }
        public T Value { get => value; set => this.value = value; }

        public override object RawValue
        {
            get => value;
            set
            {
                if (value is T t) this.value = t;
                else if (value == null) this.value = default;
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                    this.value = (T)Convert.ChangeType(value, typeof(T));
                else throw new InvalidCastException("Cannot assign " + value.GetType().Name + " to " + GetType().Name);
            }
        }
    }

    [Serializable]
    public class FsmFloat : NamedVariable<float>
    {
        public FsmFloat() { }
        public FsmFloat(string name) : base(name) { }
        public override VariableType VariableType => VariableType.Float;
        public static implicit operator FsmFloat(float v) => new FsmFloat { Value = v };
    }

    [Serializable]
    public class FsmInt : NamedVariable<int>
    {
        public FsmInt() { }
        public FsmInt(string name) : base(name) { }
        public override VariableType VariableType => VariableType.Int;
        public static implicit operator FsmInt(int v) => new FsmInt { Value = v };
    }

    [Serializable]
    public class FsmBool : NamedVariable<bool>
    {
        public FsmBool() { }
        public FsmBool(string name) : base(name) { }
        public override VariableType VariableType => VariableType.Bool;
        public static implicit operator FsmBool(bool v) => new FsmBool { Value = v };
    }

    [Serializable]
    public class FsmString : NamedVariable<string>
    {
        public FsmString() { value = ""; }
        public FsmString(string name) : base(name) { value = ""; }
        public override VariableType VariableType => VariableType.String;
        public static implicit operator FsmString(string v) => new FsmString { Value = v };
    }

    [Serializable]
    public class FsmGameObject : NamedVariable<GameObject>
    {
        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }
        public override VariableType VariableType => VariableType.GameObject;
        public static implicit operator FsmGameObject(GameObject v) => new FsmGameObject { Value = v };
    }

    [Serializable]
    public class FsmColor : NamedVariable<Color>
    {
        public FsmColor() { }
        public FsmColor(string name) : base(name) { }
        /// <summary>
        /// There is no implicit conversion from Color here, unlike PlayMaker's FsmColor.
        /// FsmVector2, FsmRect and FsmQuaternion below lack theirs too, so a raw value can't be
        /// passed where one of these is expected.
        /// </summary>
        public override VariableType VariableType => VariableType.Color;
    }

    [Serializable]
    public class FsmVector2 : NamedVariable<Vector2>
    {
        public FsmVector2() { }
        public FsmVector2(string name) : base(name) { }
        public override VariableType VariableType => VariableType.Vector2;
    }

    [Serializable]
    public class FsmVector3 : NamedVariable<Vector3>
    {
        public FsmVector3() { }
        public FsmVector3(string name) : base(name) { }
        public FsmVector3(Vector3 v) { value = v; }
        public override VariableType VariableType => VariableType.Vector3;
        public static implicit operator FsmVector3(Vector3 v) => new FsmVector3 { Value = v };
    }

    [Serializable]
    public class FsmRect : NamedVariable<Rect>
    {
        public FsmRect() { }
        /// <summary>
        /// There is no constructor taking a name here, unlike PlayMaker's FsmRect. FsmQuaternion,
        /// FsmMaterial and FsmTexture below lack one too, so these can only be made unnamed.
        /// </summary>
        public override VariableType VariableType => VariableType.Rect;
    }

    [Serializable]
    public class FsmQuaternion : NamedVariable<Quaternion>
    {
        public FsmQuaternion() { value = Quaternion.identity; }
        public override VariableType VariableType => VariableType.Quaternion;
    }

    [Serializable]
    public class FsmObject : NamedVariable<Object>
    {
        public FsmObject() { }
        public FsmObject(string name) : base(name) { }
        public override VariableType VariableType => VariableType.Object;
    }

    [Serializable]
    public class FsmMaterial : NamedVariable<Material>
    {
        public FsmMaterial() { }
        public override VariableType VariableType => VariableType.Material;
    }

    [Serializable]
    public class FsmTexture : NamedVariable<Texture>
    {
        public FsmTexture() { }
        public override VariableType VariableType => VariableType.Texture;
    }

    // The enum type is kept by name and the value as an int, so a save needs no System.Type.
    [Serializable]
    public class FsmEnum : NamedVariable
    {
        private string enumTypeName;
        private int intValue;

        public FsmEnum() { }
        public override VariableType VariableType => VariableType.Enum;

        public Type EnumType
        {
            get => enumTypeName == null ? null : Type.GetType(enumTypeName);
            set => enumTypeName = value?.AssemblyQualifiedName;
        }

        public Enum Value
        {
            get { Type t = EnumType; return t == null ? null : (Enum)Enum.ToObject(t, intValue); }
            set
            {
                if (value == null) { intValue = 0; return; }
                EnumType = value.GetType();
                intValue = Convert.ToInt32(value);
            }
        }

        public override object RawValue { get => Value; set => Value = (Enum)value; }
    }

    // Values is the live storage; the typed views are read from it, so SaveChanges has nothing to copy.
    [Serializable]
    public class FsmArray : NamedVariable
    {
        private VariableType elementType = VariableType.Unknown;
        private object[] values = new object[0];

        public FsmArray() { }
        public FsmArray(string name) : base(name) { }
        public override VariableType VariableType => VariableType.Array;
        public VariableType ElementType { get => elementType; set => elementType = value; }
        public object[] Values { get => values; set => values = value ?? new object[0]; }
        public int Length => values.Length;
        public object Get(int index) => values[index];
        public void Set(int index, object value) => values[index] = value;
        public void SaveChanges() { }

        /// <summary>
        /// Builds a fresh array from Values on each read, with any non-bool entry giving false, so
        /// writing into it stores nothing. In PlayMaker, boolValues is stored data, and the other
        /// typed arrays such as intValues and floatValues are absent here.
        /// </summary>
        public bool[] boolValues => Array.ConvertAll(values, v => v is bool b && b);

        public override object RawValue
        {
            get => values;
            set => Values = value == null ? null : (object[])((object[])value).Clone();
        }

        public override NamedVariable Clone()
        {
            FsmArray copy = (FsmArray)MemberwiseClone();
            copy.values = (object[])values.Clone();
            return copy;
        }
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; } = new FsmGameObject();
    }

    [Serializable]
    public class FsmVariables
    {
        private FsmFloat[] floatVariables = new FsmFloat[0];
        private FsmInt[] intVariables = new FsmInt[0];
        private FsmBool[] boolVariables = new FsmBool[0];
        private FsmString[] stringVariables = new FsmString[0];
        private FsmVector2[] vector2Variables = new FsmVector2[0];
        private FsmVector3[] vector3Variables = new FsmVector3[0];
        private FsmColor[] colorVariables = new FsmColor[0];
        private FsmRect[] rectVariables = new FsmRect[0];
        private FsmQuaternion[] quaternionVariables = new FsmQuaternion[0];
        private FsmGameObject[] gameObjectVariables = new FsmGameObject[0];
        private FsmObject[] objectVariables = new FsmObject[0];
        private FsmMaterial[] materialVariables = new FsmMaterial[0];
        private FsmTexture[] textureVariables = new FsmTexture[0];
        private FsmArray[] arrayVariables = new FsmArray[0];
        private FsmEnum[] enumVariables = new FsmEnum[0];

        public static FsmVariables GlobalVariables => PlayMakerGlobals.Instance.Variables;

        public FsmFloat[] FloatVariables { get => floatVariables; set => floatVariables = value ?? new FsmFloat[0]; }
        public FsmInt[] IntVariables { get => intVariables; set => intVariables = value ?? new FsmInt[0]; }
        public FsmBool[] BoolVariables { get => boolVariables; set => boolVariables = value ?? new FsmBool[0]; }
        public FsmString[] StringVariables { get => stringVariables; set => stringVariables = value ?? new FsmString[0]; }
        public FsmVector2[] Vector2Variables { get => vector2Variables; set => vector2Variables = value ?? new FsmVector2[0]; }
        public FsmVector3[] Vector3Variables { get => vector3Variables; set => vector3Variables = value ?? new FsmVector3[0]; }
        public FsmColor[] ColorVariables { get => colorVariables; set => colorVariables = value ?? new FsmColor[0]; }
        public FsmRect[] RectVariables { get => rectVariables; set => rectVariables = value ?? new FsmRect[0]; }
        public FsmQuaternion[] QuaternionVariables { get => quaternionVariables; set => quaternionVariables = value ?? new FsmQuaternion[0]; }
        public FsmGameObject[] GameObjectVariables { get => gameObjectVariables; set => gameObjectVariables = value ?? new FsmGameObject[0]; }
        public FsmObject[] ObjectVariables { get => objectVariables; set => objectVariables = value ?? new FsmObject[0]; }
        public FsmMaterial[] MaterialVariables { get => materialVariables; set => materialVariables = value ?? new FsmMaterial[0]; }
        public FsmTexture[] TextureVariables { get => textureVariables; set => textureVariables = value ?? new FsmTexture[0]; }
        public FsmArray[] ArrayVariables { get => arrayVariables; set => arrayVariables = value ?? new FsmArray[0]; }
        public FsmEnum[] EnumVariables { get => enumVariables; set => enumVariables = value ?? new FsmEnum[0]; }

        public NamedVariable[] GetAllNamedVariables()
        {
            var all = new List<NamedVariable>();
            foreach (NamedVariable[] set in new NamedVariable[][] { floatVariables, intVariables, boolVariables,
                         stringVariables, vector2Variables, vector3Variables, colorVariables, rectVariables,
                         quaternionVariables, gameObjectVariables, objectVariables, materialVariables,
                         textureVariables, arrayVariables, enumVariables })
                foreach (NamedVariable v in set)
                    if (v != null) all.Add(v);
            return all.ToArray();
        }

        public int Count => GetAllNamedVariables().Length;

        private static T Find<T>(T[] set, string name) where T : NamedVariable =>
            Array.Find(set, v => v != null && v.Name == name);

        public FsmFloat FindFsmFloat(string name) => Find(floatVariables, name);
        public FsmInt FindFsmInt(string name) => Find(intVariables, name);
        public FsmBool FindFsmBool(string name) => Find(boolVariables, name);
        public FsmString FindFsmString(string name) => Find(stringVariables, name);
        public FsmVector2 FindFsmVector2(string name) => Find(vector2Variables, name);
        public FsmVector3 FindFsmVector3(string name) => Find(vector3Variables, name);
        public FsmColor FindFsmColor(string name) => Find(colorVariables, name);
        public FsmGameObject FindFsmGameObject(string name) => Find(gameObjectVariables, name);
        public FsmObject FindFsmObject(string name) => Find(objectVariables, name);
        /// <summary>
        /// There are no finders for rect, quaternion, material, texture or enum variables, and
        /// GetFsmInt is the only Get method. PlayMaker's FsmVariables provides all of these.
        /// </summary>
        public FsmArray FindFsmArray(string name) => Find(arrayVariables, name);

        // Get* never return null: a missing name gives a detached variable with that name.
        public FsmInt GetFsmInt(string name) => FindFsmInt(name) ?? new FsmInt(name);

        internal void Clear()
        {
            FloatVariables = null; IntVariables = null; BoolVariables = null; StringVariables = null;
            Vector2Variables = null; Vector3Variables = null; ColorVariables = null; RectVariables = null;
            QuaternionVariables = null; GameObjectVariables = null; ObjectVariables = null;
            MaterialVariables = null; TextureVariables = null; ArrayVariables = null; EnumVariables = null;
        }
    }
}
