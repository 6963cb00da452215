/*
 * An Exception subclass that only passes its message on to the base Exception.
 */
using System;
using UnityEngine;
 

namespace HTTP
{
	public class HTTPException : Exception
	{
		public HTTPException(String message) : base(message)
		{

		}
	}
}	
