/*
 * Defines the exception type for WeChat Pay code, which carries only a message passed straight to
 * Exception.
 */
using System;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.EntityFacade.Json;
using com.alrato.zalrilor.QueryFacade;
using com.alrato.zalrilor.FrameWork;
using LitJson;

namespace com.alrato.zalrilor.BusinessLayer.WxPayAPI
{
    public class WxPayException : Exception 
    {
        public WxPayException(string msg) : base(msg) 
        {
		
	    }
    }

   


}
