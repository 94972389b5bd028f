using System;
using System.Collections.Generic;
using System.Runtime.Remoting;

namespace LansaLin.Gobble.Services
{
    public  class AuthorityServices
    {
        public AuthorityServices()
        {
            InitFunctionAuthorities();
        }
        public void InitFunctionAuthorities()
        {
            FunctionAuthorities = new List<BaseAuthority>();
        }
        public List<BaseAuthority> FunctionAuthorities { get; set; }
        public List<BaseAuthority> DataAuthorities { get; set; }
    }


    public class BaseAuthority
    {
        /// <summary>
        /// 用户ID 
        /// </summary>
        public Guid UserID { get; set; }

        /// <summary>
        /// 权限：位运算结果
        /// </summary>
        public int Authority { get; set; }
    }
}
