/*
 * Serves a Nancy endpoint at /ChinaPort/Load that binds request data into a customs declaration
 * model and hands it to a shared business object, returning its result. Both GET and POST reach
 * the same handler. Any exception is logged and turned into a fixed error result, and every
 * response from this module gets CORS headers.
 */
using Browser.Robot.BusinessModules;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using Nancy;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Browser.Utils.Extensions;

namespace Browser.Robot.Controllers
{
    public class OtherController : NancyModule
    {
        /// <summary>
        /// Created on the first request and then reused by every later request, because it is
        /// static.
        /// </summary>
        private static CustomsDeclarationBusiness ChinaPortBusiness;

        public OtherController()
        {
            Post<BaseResult>("/ChinaPort/Load", p =>
            {
                return ChinaPortLoad(true);
            });
            Get<BaseResult>("/ChinaPort/Load", p =>
            {
                return ChinaPortLoad();
            });
            // Runs after each route in this module, so browsers on other origins can call both the
            // GET and the POST route.
            After.AddItemToEndOfPipeline(ctx =>
            {
                ctx.Response
                .WithHeader("Access-Control-Allow-Origin", "*")
                .WithHeader("Access-Control-Allow-Methods", "POST,GET,OPTIONS")
                .WithHeader("Access-Control-Allow-Headers", "Accept, Origin, Content-type")
                .WithHeader("Access-Control-Allow-Headers", "X-CSRF-TOKEN, menuId, menuName, Content-Type");
            });
        }

        /// <summary>
        /// 加载获取报关单
        /// </summary>
        public BaseResult ChinaPortLoad(bool isPost = false)
        {
            string source = "加载获取报关单";
            try
            {
                if (ChinaPortBusiness == null)
                {
                    ChinaPortBusiness = new CustomsDeclarationBusiness();
                }
                // Nancy's binder fills the model from the request data.
                var model = this.Bind<BusinessModules.Models.CustomsDeclarationModel>();
                return ChinaPortBusiness.LoadCustomsDeclaration(model);
            }
            catch (Exception ex)
            {
                // Keeps the message and stack trace in the log, so the caller gets only the
                // generic error below.
                LogManager.WriteLogEx(LOGLEVEL.ERROR, source + "=>" + ex.Message + ex.StackTrace);
                return CustomError.SAPAPI_Exception;
            }
        }


        /// <summary>
        /// For POST this uses Nancy's binder. For GET it turns the query string into a JSON object
        /// and deserializes that into T. Any failure is logged and gives default(T).
        /// </summary>
        public T MyBind<T>(bool isPost)
        {
            T result = default(T);
            try
            {
                if (isPost)
                    return this.Bind<T>();
                var dicParams = new Dictionary<string, string>();
                foreach (var item in Request.Query)
                {
                    // A key that is already present is overwritten instead of being added, which
                    // would throw.
                    if (dicParams.ContainsKey(item))
                        dicParams[item] = Request.Query[item];
                    else
                        dicParams.Add(item, Request.Query[item]);
                }
                // Every value is a string, so ?id=5 becomes {"id":"5"}, and Json.NET must convert
                // "5" for an int property.
                return JsonConvert.DeserializeObject<T>(dicParams.ToJson());
            }
            catch (Exception ex)
            {
                LogManager.Error("参数绑定异常", ex);
                return result;
            }
        }
    }
}
