// Page-side bridge: uexExec("uexX","method",args) sends uex://uexX.method/?a1&&a2... to the engine.
window.uexExec=function(service,method,args){var a=[];for(var i=0;i<args.length;i++){a.push(args[i]==null?"":encodeURIComponent(args[i]));}window.external.notify("uex://"+service+"."+method+"/?"+a.join("&&"));};
