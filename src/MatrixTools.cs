/*
 * Multiplies two 4x4 matrices entry by entry and returns matA times matB in the usual
 * row-by-column order.
 */
using UnityEngine;

public static class MatrixTools
{
	/// <summary>
	/// Result entry mRC is row R of matA dotted with column C of matB, so order matters: for column
	/// vectors, Multiply(A, B) applies B first, then A.
	/// </summary>
	public static Matrix4x4 Multiply(Matrix4x4 matA, Matrix4x4 matB)
	{
		// Every one of the sixteen entries is assigned below, so none of this starting value
		// remains.
		Matrix4x4 result = new Matrix4x4();
		
		// With matB the identity, only matA.m00 * 1 survives here, and likewise for each entry, so
		// the result equals matA.
		result.m00 = matA.m00 * matB.m00 + matA.m01 * matB.m10 + matA.m02 * matB.m20 + matA.m03 * matB.m30;
		result.m01 = matA.m00 * matB.m01 + matA.m01 * matB.m11 + matA.m02 * matB.m21 + matA.m03 * matB.m31;
		result.m02 = matA.m00 * matB.m02 + matA.m01 * matB.m12 + matA.m02 * matB.m22 + matA.m03 * matB.m32;
		result.m03 = matA.m00 * matB.m03 + matA.m01 * matB.m13 + matA.m02 * matB.m23 + matA.m03 * matB.m33;
		
		result.m10 = matA.m10 * matB.m00 + matA.m11 * matB.m10 + matA.m12 * matB.m20 + matA.m13 * matB.m30;
		result.m11 = matA.m10 * matB.m01 + matA.m11 * matB.m11 + matA.m12 * matB.m21 + matA.m13 * matB.m31;
		result.m12 = matA.m10 * matB.m02 + matA.m11 * matB.m12 + matA.m12 * matB.m22 + matA.m13 * matB.m32;
		result.m13 = matA.m10 * matB.m03 + matA.m11 * matB.m13 + matA.m12 * matB.m23 + matA.m13 * matB.m33;
		
		result.m20 = matA.m20 * matB.m00 + matA.m21 * matB.m10 + matA.m22 * matB.m20 + matA.m23 * matB.m30;
		result.m21 = matA.m20 * matB.m01 + matA.m21 * matB.m11 + matA.m22 * matB.m21 + matA.m23 * matB.m31;
		result.m22 = matA.m20 * matB.m02 + matA.m21 * matB.m12 + matA.m22 * matB.m22 + matA.m23 * matB.m32;
		result.m23 = matA.m20 * matB.m03 + matA.m21 * matB.m13 + matA.m22 * matB.m23 + matA.m23 * matB.m33;
		
		result.m30 = matA.m30 * matB.m00 + matA.m31 * matB.m10 + matA.m32 * matB.m20 + matA.m33 * matB.m30;
		result.m31 = matA.m30 * matB.m01 + matA.m31 * matB.m11 + matA.m32 * matB.m21 + matA.m33 * matB.m31;
		result.m32 = matA.m30 * matB.m02 + matA.m31 * matB.m12 + matA.m32 * matB.m22 + matA.m33 * matB.m32;
		result.m33 = matA.m30 * matB.m03 + matA.m31 * matB.m13 + matA.m32 * matB.m23 + matA.m33 * matB.m33;
		
		return result;
	}
}
