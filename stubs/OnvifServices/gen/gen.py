#!/usr/bin/env python3
"""Writes the ONVIF WCF proxies in svcutil's generated style from ops.json (what the callers call,
see scan.py) and types.txt (the data types and message members the callers read and write, named
as the ONVIF standard's schemas name them). Run: python3 scan.py && python3 gen.py"""
import json, os, re, collections
HERE = os.path.dirname(os.path.abspath(__file__))
OUT = os.path.join(HERE, '..', 'Generated')
SCHEMA = 'http://www.onvif.org/ver10/schema'
VERBS = re.compile(r'^(Get|Set|Create|Delete|Add|Remove|Start|Stop|System|Upgrade|Restore|Load|Send|Scan|Find|End|Pull|Renew|Unsubscribe|Subscribe|Pause|Resume|Notify|Destroy|Move|Absolute|Relative|Continuous|Goto|Modify|Operate|Export)[A-Z0-9]?')
from scan import CONTRACTS
ops = json.load(open(os.path.join(HERE, 'ops.json')))
extra = os.path.join(HERE, 'ops.extra.txt')   # ns|contract op [r1|ra]... added by hand
if os.path.exists(extra):
    for line in open(extra):
        p = line.split()
        if not p or p[0].startswith('#'): continue
        d = ops.setdefault(p[0], {}).setdefault(p[1], {})
        for f in p[2:]:
            k, _, v = f.partition('=')
            d[k] = v or True

# types.txt: "Name [@ns] : member:Type member:Type ..." ; Type may end in ? (svcutil's XSpecified
# pair), member may start with @ (XML attribute) or be "*any" (xs:any) ; "enum Name : a b c".
# A line "Ctx/Name : ..." gives the members of a message or data type of one service only.
types = collections.OrderedDict(); enums = {}; tns = {}; xmlnames = {}
for line in open(os.path.join(HERE, 'types.txt')):
    line = line.split('#')[0].strip()
    if not line: continue
    head, _, body = line.partition(':')
    head = head.split(); 
    if head[0] == 'enum': enums[head[1]] = body.split(); continue
    name = head[0]
    if '=' in name:             # a class renamed off a System type it would hide (DateTime1 = tt:DateTime)
        name, xmlnames[name.split('=')[0]] = name.split('=')
    if len(head) > 1 and head[1].startswith('@'): tns[name] = head[1][1:]
    types[name] = [m.split(':', 1) if ':' in m else [m] for m in body.split()]

def esc(n): return '@' + n if n in ('fixed', 'event', 'params', 'object', 'string', 'base', 'operator', 'checked') else n

def member_code(owner_ns, mname, mtype, order, body=False, msgns=None):
    attr = mname.startswith('@'); mname = mname.lstrip('@')
    opt = mtype.endswith('?'); t = mtype.rstrip('?')
    xmlname = mname
    if '=' in mname: mname, xmlname = mname.split('=')
    out = []
    if body:
        out.append('        [System.ServiceModel.MessageBodyMemberAttribute(Name="%s", Namespace="%s", Order=%d)]' % (xmlname, msgns, order))
        if t.endswith('[]'): out.append('        [System.Xml.Serialization.XmlElementAttribute("%s")]' % xmlname)
        out.append('        public %s %s;' % (t, esc(mname)))
        return out
    if attr:
        out.append('        [System.Xml.Serialization.XmlAttributeAttribute("%s")]' % xmlname)
    elif mname == 'Any':
        out.append('        [System.Xml.Serialization.XmlAnyElementAttribute(Order=%d)]' % order)
    elif mname == 'AnyAttr':
        out.append('        [System.Xml.Serialization.XmlAnyAttributeAttribute()]')
    elif mname == 'Text':
        out.append('        [System.Xml.Serialization.XmlTextAttribute()]')
    else:
        out.append('        [System.Xml.Serialization.XmlElementAttribute("%s", Order=%d)]' % (xmlname, order))
    out.append('        public %s %s { get; set; }' % (t, esc(mname)))
    if opt:
        out.append('        [System.Xml.Serialization.XmlIgnoreAttribute()]')
        out.append('        public bool %sSpecified { get; set; }' % mname)
    return out

def data_class(name, members, xmlns, ns_files):
    L = ['    [System.SerializableAttribute()]',
         ('    [System.Xml.Serialization.XmlTypeAttribute("%s", Namespace="%s")]' % (xmlnames[name], xmlns) if name in xmlnames else
          '    [System.Xml.Serialization.XmlTypeAttribute(Namespace="%s")]' % xmlns),
         '    public partial class %s' % name, '    {']
    for i, (m, t) in enumerate(members): L += member_code(None, m, t, i)
    L.append('    }'); return L

def enum_code(name, values, xmlns):
    L = ['    [System.SerializableAttribute()]', '    [System.Xml.Serialization.XmlTypeAttribute(Namespace="%s")]' % xmlns,
         '    public enum %s' % name, '    {']
    for v in values:
        x = v
        if '=' in v: v, x = v.split('=')
        L.append('        [System.Xml.Serialization.XmlEnumAttribute("%s")]' % x)
        L.append('        %s,' % v)
    L.append('    }'); return L

def names(o, f):
    """(request message, request body type, channel return type, inner response type)"""
    req = f.get('req', o + 'Request'); body = f.get('body', o)
    if req != o + 'Request' and 'body' not in f and req.startswith(o + 'Request') and 'Ver11' in CURNS[0]:
        body = o + 'Request'   # the 1.1 proxy: element type XRequest, message XRequest1
    if f.get('r1'):
        return req, body, f.get('resp', o + 'Response1'), f.get('inner', o + 'Response')
    return req, body, f.get('resp', o + 'Response'), None

SHORTS = {v[0]: v[1] for v in CONTRACTS.values()}
def home(name):
    """namespace a data type of types.txt is declared in (Latest proxy)"""
    t = tns.get(name, '')
    return 'OnvifServicesLatest.' + t.split(',')[0] if t.split(',')[0] in SHORTS else 'OnvifServicesLatest'

def lookup(ctx, name):
    return types.get(ctx + '/' + name, types.get(name))

files = collections.defaultdict(list)   # namespace -> lines
CURNS = ['']
declared = collections.defaultdict(set)
for key in sorted(ops):
    ns, contract = key.split('|')
    CURNS[0] = ns
    msgns = CONTRACTS[contract][1]
    short = CONTRACTS[contract][0]
    L = files[ns]
    opnames = sorted(o for o in ops[key] if VERBS.match(o) and not ops[key][o].get('drop'))
    port = 'I' + contract if contract in opnames else contract
    L.append('    [System.ServiceModel.ServiceContractAttribute(Namespace="%s", ConfigurationName="%s.%s")]' % (msgns, ns, contract))
    L.append('    public interface %s' % port); L.append('    {')
    for o in opnames:
        f = ops[key][o]
        resp = names(o, f)[2]
        req = names(o, f)[0]
        act = msgns.replace('/b-2', '/bw-2') + '/' + (contract + '/' if 'oasis' in msgns else '') + o
        if f.get('oneway'):
            L += ['        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="%s")]' % act,
                  '        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]',
                  '        void %s(%s request);' % (o, req), '',
                  '        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="%s")]' % act,
                  '        System.IAsyncResult Begin%s(%s request, System.AsyncCallback callback, object asyncState);' % (o, req), '',
                  '        void End%s(System.IAsyncResult result);' % o, '']
            continue
        L += ['        [System.ServiceModel.OperationContractAttribute(Action="%s", ReplyAction="*")]' % act,
              '        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]',
              '        %s %s(%s request);' % (resp, o, req), '',
              '        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="%s", ReplyAction="*")]' % act,
              '        System.IAsyncResult Begin%s(%s request, System.AsyncCallback callback, object asyncState);' % (o, req), '',
              '        %s End%s(System.IAsyncResult result);' % (resp, o), '']
    L.append('    }'); L.append('')
    L.append('    public interface %sChannel : %s, System.ServiceModel.IClientChannel { }' % (contract, port)); L.append('')
    # the client class svcutil writes next to the channel
    L += ['    public partial class %sClient : System.ServiceModel.ClientBase<%s>, %s' % (contract, port, port), '    {',
          '        public %sClient() { }' % contract,
          '        public %sClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }' % contract]
    for o in opnames:
        req, body, resp, inner = names(o, ops[key][o])
        conv = ops[key][o].get('client')
        if conv is not None and conv is not True:
            pnames, _, rname = conv.partition('|')
            pnames = [p for p in pnames.split(',') if p]
            qmem = {x[0].split('=')[0]: x[1].rstrip('?') for x in (lookup(short, req) or []) if len(x) == 2}
            rmem = {m.split('=')[0]: t.rstrip('?') for m, t in (lookup(short, resp) or [])}
            ptypes = ['%s %s' % (qmem[p], p) for p in pnames]
            rtype = rmem[rname] if rname else resp
            args = ', '.join(pnames)
            ret = ('.' + rname) if rname else ''
            L += ['        %s %s.%s(%s request) { return base.Channel.%s(request); }' % (resp, port, o, req, o),
                  '        System.IAsyncResult %s.Begin%s(%s request, System.AsyncCallback callback, object asyncState) { return base.Channel.Begin%s(request, callback, asyncState); }' % (port, o, req, o),
                  '        %s %s.End%s(System.IAsyncResult result) { return base.Channel.End%s(result); }' % (resp, port, o, o),
                  '        public %s %s(%s) { return ((%s)this).%s(new %s(%s))%s; }' % (rtype, o, ', '.join(ptypes), port, o, req, args, ret),
                  '        public System.IAsyncResult Begin%s(%s) { return ((%s)this).Begin%s(new %s(%s), callback, asyncState); }' % (o, ', '.join(ptypes + ['System.AsyncCallback callback', 'object asyncState']), port, o, req, args),
                  '        public %s End%s(System.IAsyncResult result) { return ((%s)this).End%s(result)%s; }' % (rtype, o, port, o, ret)]
            continue
        if ops[key][o].get('oneway'):
            L += ['        public void %s(%s request) { base.Channel.%s(request); }' % (o, req, o),
                  '        public System.IAsyncResult Begin%s(%s request, System.AsyncCallback callback, object asyncState) { return base.Channel.Begin%s(request, callback, asyncState); }' % (o, req, o),
                  '        public void End%s(System.IAsyncResult result) { base.Channel.End%s(result); }' % (o, o)]
            continue
        L += ['        public %s %s(%s request) { return base.Channel.%s(request); }' % (resp, o, req, o),
              '        public System.IAsyncResult Begin%s(%s request, System.AsyncCallback callback, object asyncState) { return base.Channel.Begin%s(request, callback, asyncState); }' % (o, req, o),
              '        public %s End%s(System.IAsyncResult result) { return base.Channel.End%s(result); }' % (resp, o, o)]
    L += ['    }', '']
    for o in opnames:
        f = ops[key][o]
        req, body, resp, inner = names(o, f)
        # request body element o, written as its own data type, carried unwrapped in oRequest
        if '.' not in body and body not in declared[ns] and not (body in types and (home(body) == ns or ns.startswith('OnvifServicesLatest.') and home(body) == 'OnvifServicesLatest')):
            declared[ns].add(body)
            L += data_class(body, lookup(short, body) or [], msgns, None)[:1] + \
                 ['    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="%s")]' % msgns,
                  '    [System.Xml.Serialization.XmlRootAttribute(Namespace="%s", IsNullable=false)]' % msgns] + \
                 data_class(body, lookup(short, body) or [], msgns, None)[2:] + ['']
        wrapped = lookup(short, req)
        if '.' in req:
            declared[ns].add(req)   # another service's message (DeviceIO answers Media's GetVideoSources)
        if '.' in resp:
            declared[ns].add(resp)
        if req not in declared[ns] and wrapped and wrapped[0] == ['unwrapped']:
            # the body element itself, kept under another member name
            declared[ns].add(req)
            L += ['    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]',
                  '    public partial class %s' % req, '    {']
            for i, (m, t) in enumerate(wrapped[1:]): L += member_code(None, m, t, i, body=True, msgns=msgns)
            L += ['        public %s() { }' % req,
                  '        public %s(%s) { %s }' % (req, ', '.join('%s %s' % (t.rstrip('?'), m.split('=')[0]) for m, t in wrapped[1:]),
                                                ' '.join('this.%s = %s;' % (m.split('=')[0], m.split('=')[0]) for m, t in wrapped[1:])), '    }', '']
        if req not in declared[ns] and wrapped is not None:
            # the request element holds only what its members carry: a wrapped message
            declared[ns].add(req)
            L += ['    [System.ServiceModel.MessageContractAttribute(WrapperName="%s", WrapperNamespace="%s", IsWrapped=true)]' % (o, msgns),
                  '    public partial class %s' % req, '    {']
            for i, (m, t) in enumerate(wrapped): L += member_code(None, m, t, i, body=True, msgns=msgns)
            L += ['        public %s() { }' % req,
                  '        public %s(%s) { %s }' % (req, ', '.join('%s %s' % (t.rstrip('?'), m.split('=')[0]) for m, t in wrapped),
                                                ' '.join('this.%s = %s;' % (m.split('=')[0], m.split('=')[0]) for m, t in wrapped)), '    }', '']
        if req not in declared[ns]:
            declared[ns].add(req)
            L += ['    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]',
                  '    public partial class %s' % req, '    {',
                  '        [System.ServiceModel.MessageBodyMemberAttribute(Name="%s", Namespace="%s", Order=0)]' % (o, msgns),
                  '        public %s %s;' % (body, o), '',
                  '        public %s() { }' % req,
                  '        public %s(%s %s) { this.%s = %s; }' % (req, body, o, o, o), '    }', '']
        if f.get('event') and f.get('event') is not True:
            # svcutil's event-based async surface: XxxCompletedEventArgs and its handler
            rt = f['event']
            L += ['    public partial class %sCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs' % o, '    {',
                  '        private readonly object[] results;', '',
                  '        public %sCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }' % o, '',
                  '        public %s Result { get { base.RaiseExceptionIfNecessary(); return (%s)this.results[0]; } }' % (rt, rt), '    }', '',
                  '    public delegate void %sCompletedEventHandler(object sender, %sCompletedEventArgs e);' % (o, o), '']
        if f.get('oneway'): pass
        elif f.get('r1'):
            if inner.endswith('[]'):
                declared[ns].add(inner)   # the response element is a list: the message carries the array
            if inner not in declared[ns] and inner not in types:
                declared[ns].add(inner)
                L += ['    [System.SerializableAttribute()]',
                      '    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="%s")]' % msgns,
                      '    [System.Xml.Serialization.XmlRootAttribute(Namespace="%s", IsNullable=false)]' % msgns,
                      '    public partial class %s' % inner, '    {']
                for i, (m, t) in enumerate(lookup(short, inner) or []): L += member_code(None, m, t, i)
                L += ['    }', '']
            if resp not in declared[ns]:
                declared[ns].add(resp)
                L += ['    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]',
                      '    public partial class %s' % resp, '    {',
                      '        [System.ServiceModel.MessageBodyMemberAttribute(Name="%s", Namespace="%s", Order=0)]' % (f.get('element', o + 'Response'), msgns)] + \
                     (['        [System.Xml.Serialization.XmlArrayItemAttribute("%s", IsNullable=false)]' % f.get('item', 'Item')] if inner.endswith('[]') else []) + [
                      '        public %s %s;' % (inner, f.get('member', o + 'Response')), '',
                      '        public %s() { }' % resp,
                      '        public %s(%s value) { this.%s = value; }' % (resp, inner, f.get('member', o + 'Response')), '    }', '']
        elif resp not in declared[ns]:
            declared[ns].add(resp)
            mem = lookup(short, resp) or []
            L += ['    [System.ServiceModel.MessageContractAttribute(WrapperName="%sResponse", WrapperNamespace="%s", IsWrapped=true)]' % (o, msgns),
                  '    public partial class %s' % resp, '    {']
            for i, (m, t) in enumerate(mem): L += member_code(None, m, t, i, body=True, msgns=msgns)
            L += ['        public %s() { }' % resp, '    }', '']

# data types of the schemas: into each root namespace that the callers use
ROOTS = {'OnvifServicesLatest': None, 'OnvifServicesVer11.OnvifServiceReferencesVer11': None, 'OnvifServicesSoap.OnvifServiceReferencesSoap': None}
for root in ROOTS:
    L = files[root]
    for name, members in types.items():
        if '/' in name or name in declared[root] or name == 'enum': continue
        if tns.get(name, '').split(',')[0] in SHORTS:
            if root != 'OnvifServicesLatest': continue
            for sh in tns[name].split(','):
                if name not in declared['OnvifServicesLatest.' + sh]:
                    files['OnvifServicesLatest.' + sh] += data_class(name, members, SHORTS[sh], None) + ['']
            continue
        L += data_class(name, members, {'wsnt': 'http://docs.oasis-open.org/wsn/b-2', 'wsa': 'http://www.w3.org/2005/08/addressing', 'tt': SCHEMA}.get(tns.get(name, 'tt').replace('latest-', ''), tns.get(name, SCHEMA)), None) + ['']
    for name, vals in enums.items():
        L += enum_code(name, vals, SCHEMA) + ['']

os.makedirs(OUT, exist_ok=True)
for f in os.listdir(OUT): os.remove(os.path.join(OUT, f))
for ns, L in files.items():
    with open(os.path.join(OUT, ns + '.cs'), 'w') as fh:
        fh.write('// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace %s).\n' % ns)
        fh.write('// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.\n')
        fh.write('namespace %s\n{\n' % ns); fh.write('\n'.join(L)); fh.write('\n}\n')
print({k: len(v) for k, v in files.items()})
