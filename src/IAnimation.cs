/*
 * Implementers supply a sequence of animation strings through GetAnimation.
 */
using System.Collections.Generic;

public interface IAnimation
{
	IEnumerable<string> GetAnimation();
}
