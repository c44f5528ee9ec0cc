/*
 * Declares an empty class with no members, usable only as a type.
 */
using UnityEngine;

public class FulltimeMessage
{
    // nothing
}
