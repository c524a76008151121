/*
 * Gives data classes a ToString that prints their fields as indented JSON, or an empty string if
 * formatting returns null.
 */
using UnityEngine;
using Prime31;


// A base class for our DTO's that allows us to print the instance fields and values
// on a new line
public class FacebookBaseDTO
{
	public override string ToString()
	{
		return JsonFormatter.prettyPrint( Json.encode( this ) ) ?? string.Empty;
	}
}
