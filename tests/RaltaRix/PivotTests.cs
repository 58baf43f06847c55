/*
 * Checks that a Pivot, a position with a rotation, is built correctly from transforms, matrices
 * and directions and converts back.
 */
using RaltaRix;
using UnityEngine;
using Xunit;

public class PivotTests : EngineTest
{
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"{expected} != {actual}");

    [Fact]
    public void PivotFromTransformMatrixAndDirection()
    {
        var parent = new GameObject("Parent").transform;
        parent.position = new Vector3(1, 0, 0);
        parent.rotation = Quaternion.Euler(0, 90, 0);
        var child = new GameObject("Child").transform;
        child.SetParent(parent, false);
        child.localPosition = new Vector3(0, 0, 2);

        Pivot fromTransform = child;
        // The parent turns 90° about y, which sends local (0, 0, 2) to (2, 0, 0); adding the
        // parent's (1, 0, 0) gives (3, 0, 0).
        Near(new Vector3(3, 0, 0), fromTransform.position);
        Near(Vector3.right, fromTransform.forward);
        Pivot none = (Transform)null;
        // A null Transform converts to the identity pivot.
        Assert.Equal(Pivot.identity.position, none.position);

        var trs = Matrix4x4.TRS(new Vector3(0, 5, 0), Quaternion.Euler(0, 0, 90), new Vector3(2, 2, 2));
        var fromMatrix = new Pivot(trs);
        Near(new Vector3(0, 5, 0), fromMatrix.position);
        // A 90° roll about z turns right into up, and the matrix's scale of 2 leaves the axes unit
        // length.
        Near(Vector3.up, fromMatrix.right);
        Near(fromMatrix.position, Pivot.FromTRS(Pivot.ToTRS(fromMatrix)).position);

        var look = new Pivot(Vector3.zero, Vector3.zero);
        // A zero direction falls back to forward.
        Near(Vector3.forward, look.forward);
        Near(new Vector3(0, 0, 3), new Pivot(Vector3.zero, Vector3.forward).Nudged(3).position);

        var connection = Pivot.ConnectionMatrix(new Pivot(new Vector3(0, 0, 10)), new Pivot(new Vector3(1, 0, 0)));
        // The connection matrix carries the second pivot onto the first, so (1, 0, 0) goes to (0,
        // 0, 10).
        Near(new Vector3(0, 0, 10), connection.MultiplyPoint3x4(new Vector3(1, 0, 0)));
        Near(new Vector3(0, 0, 10), connection.MultiplyPivot3x4(new Pivot(new Vector3(1, 0, 0))).position);
    }

    [Fact]
    public void ZFlippedReversesForwardOfAPitchedPivot()
    {
        var pitched = new Pivot(new Vector3(1, 2, 3), Quaternion.Euler(30, 40, 0));

        var flipped = pitched.ZFlipped();

        Near(pitched.position, flipped.position);
        // Forward reverses while position and up stay, which is a half turn about up.
        Near(-pitched.forward, flipped.forward);
        Near(pitched.up, flipped.up);
    }
}
